using System;
using System.Diagnostics;
using System.IO;
using Belrario.CheckScheduledScan;
using Xunit;

namespace Belrario.Tests
{
    public class ScheduledScanTests
    {
        [Fact]
        public void CreatesEditsAndDeletesTheTaskThroughSchtasks()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/schtasks"));
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The helper's process inherits both, and get_task_info runs schtasks from this process.
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
            Environment.SetEnvironmentVariable("SCHTASKS_STUB_FILE", file);
            try
            {
                Assert.Equal(0, RunHelper("-create \"Test Scheduled Scan\" \"/opt/app/App.exe\""));
                Assert.Equal("Weekly, MON, 12:00:00", Program.get_task_info("Test Scheduled Scan", "\"/opt/app/App.exe\""));

                Assert.Equal(0, RunHelper("-edit \"Test Scheduled Scan\" \"/opt/moved/App.exe\""));
                Assert.Equal("", Program.get_task_info("Test Scheduled Scan", "\"/opt/app/App.exe\""));
                Assert.Equal("Weekly, MON, 12:00:00", Program.get_task_info("Test Scheduled Scan", "\"/opt/moved/App.exe\""));

                Assert.Equal(0, RunHelper("-delete \"Test Scheduled Scan\""));
                Assert.Equal("", Program.get_task_info("Test Scheduled Scan", "\"/opt/moved/App.exe\""));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("SCHTASKS_STUB_FILE", null);
                File.Delete(file);
            }
        }

        private static int RunHelper(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Belrario.CheckScheduledScan.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
