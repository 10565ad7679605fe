using System;
using System.Diagnostics;

namespace Belrario.CheckScheduledScan
{
    /// <summary>
    /// Keeps the scheduled scan task through the task scheduler's command-line tool, schtasks.
    /// </summary>
    public static class Program
    {
        // The settings keep only whether the scan is on, so every task gets this trigger.
        private const string Trigger = "/SC WEEKLY /D MON /ST 12:00";
        // The program's argument for a scan as soon as it starts (RestartHelper.IsScheduleAutoScan).
        private const string ScanArgument = "--scan";

        /// <summary>
        /// -create "task" "program" creates the task (replacing one of that name), -edit "task"
        /// "program" points the task at the program, -delete "task" deletes it. Returns the exit
        /// code of schtasks.
        /// </summary>
        private static int Main(string[] args)
        {
            string arguments;
            if (args.Length == 3 && args[0] == "-create")
                arguments = String.Format("/Create /TN \"{0}\" /TR \"\\\"{1}\\\" {2}\" {3} /F", args[1], args[2], ScanArgument, Trigger);
            else if (args.Length == 3 && args[0] == "-edit")
                arguments = String.Format("/Change /TN \"{0}\" /TR \"\\\"{1}\\\" {2}\"", args[1], args[2], ScanArgument);
            else if (args.Length == 2 && args[0] == "-delete")
                arguments = String.Format("/Delete /TN \"{0}\" /F", args[1]);
            else
            {
                Console.Error.WriteLine("usage: -create \"task\" \"program\" | -edit \"task\" \"program\" | -delete \"task\"");
                return 1;
            }
            string output;
            int exitCode = Schtasks(arguments, out output);
            Console.Write(output);
            return exitCode;
        }

        /// <summary>
        /// The trigger of the task, as "Weekly, MON, 12:00:00", or "" when there is no such task or
        /// it runs another command than the given one (the program path in quotes) with the scan argument.
        /// </summary>
        public static string get_task_info(string taskName, string command)
        {
            string output;
            if (Schtasks(String.Format("/Query /TN \"{0}\" /FO LIST /V", taskName), out output) != 0
                || Field(output, "Task To Run") != command + " " + ScanArgument)
                return "";
            return String.Format("{0}, {1}, {2}", Field(output, "Schedule Type"), Field(output, "Days"), Field(output, "Start Time"));
        }

        private static string Field(string list, string name)
        {
            foreach (string line in list.Split('\n'))
            {
                if (line.StartsWith(name + ":"))
                    return line.Substring(name.Length + 1).Trim();
            }
            return "";
        }

        private static int Schtasks(string arguments, out string output)
        {
            ProcessStartInfo info = new ProcessStartInfo("schtasks", arguments) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
            using (Process process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
