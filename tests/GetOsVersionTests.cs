using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Belrario.Tests
{
    public class GetOsVersionTests
    {
        [Fact]
        public void PrintsTheBitnessOfTheProcess()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GetOsVersion.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                Assert.Equal(IntPtr.Size == 8 ? "64" : "32", output);
            }
        }
    }
}
