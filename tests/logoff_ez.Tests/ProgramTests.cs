/*
 * Starts a copy of sleep named ezvit in its own session, runs the program's entry point and checks
 * that it finds ezvit, reports its session and ends it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace logoff_ez.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void LogsOffTheSessionOfEzvit()
        {
            string ezvit = Path.Combine(Directory.CreateTempSubdirectory().FullName, "ezvit");
            File.Copy("/bin/sleep", ezvit);
            // setsid gives ezvit a session of its own, so the logoff does not end this test run
            Process process = Process.Start("setsid", ezvit + " 30");
            // The comm file reads ezvit with a newline only once exec has replaced setsid.
            SpinWait.SpinUntil(() => File.ReadAllText($"/proc/{process.Id}/comm") == "ezvit\n", 5000);
            var output = new StringWriter();
            Console.SetOut(output);

            typeof(ProcessAccessFlags).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });

            Assert.Contains("Found process: ezvit", output.ToString());
            // As a session leader, ezvit's session ID equals its PID.
            Assert.Contains($"Session ID for process ezvit is {process.Id}", output.ToString());
            // Sleep lasts 30 seconds, so exiting within 5 shows the logoff ended it.
            Assert.True(process.WaitForExit(5000));
        }
    }
}
