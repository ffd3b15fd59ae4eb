/*
 * Runs SetAllParameter.exe on Mono as its own process, with the sample's start line and typed
 * input, and checks its output, its exit code and the project files it changes. The failing runs
 * drop or change one start argument and expect a nonzero exit with a message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SetAllParameter.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void ProgramSetsTheChosenFcsAndExits()
        {
            Sample.ResetFcs("FCS0101");
            string toolLog = Sample.ProjectFile("TPSave.log");
            File.Delete(toolLog);
            int exitCode;

            // The blank line gives "Choose at least one FCS.", FCS0109 gives the not-in-list
            // message, then FCS0101 is chosen and "new tuning" is the comment that Audit.log must
            // hold.
            string output = Run(Sample.StartArgs(), "\nFCS0109\nFCS0101\nnew tuning\n", out exitCode);

            Assert.True(exitCode == 0, output);
            Assert.Contains("FCS0103 (no write permission)", output);
            Assert.Contains("Choose at least one FCS.", output);
            Assert.Contains("FCS0109 is not in the FCS list.", output);
            Assert.Contains("Status: Finish", output);
            Assert.Equal("75", Sample.FcsValues("FCS0101")["FIC100.SV"]);
            Assert.Contains("new tuning", File.ReadAllText(Sample.ProjectFile("Audit.log")));
            // Polls up to 10 seconds (100 tries of 100 ms) until the tool log exists and ends with
            // a newline, so the check below reads a whole line.
            for (int i = 0; i < 100 && !(File.Exists(toolLog) && File.ReadAllText(toolLog).EndsWith("\n")); i++)
            {
                Thread.Sleep(100);
            }
            Assert.EndsWith("-j MYPJT -s FCS0101", File.ReadAllText(toolLog).Trim());
        }

        [Theory]
        [InlineData("-u", null, "Start arguments miss some necessary field.")]
        [InlineData("-po", "20102", "Fail to connect Chronus Server")]
        [InlineData("-cj", "PJT0009", "Fail to connect Chronus Server")]
        public void FailedStartExitsWithItsMessage(string option, string value, string message)
        {
            int exitCode;

            string output = Run(ArgsParserTests.WithArgument(option, value), string.Empty, out exitCode);

            Assert.NotEqual(0, exitCode);
            Assert.Contains(message, output);
        }

        /// <summary>
        /// Runs SetAllParameter.exe on Mono with the input.
        /// </summary>
        /// <returns>standard output and standard error</returns>
        private static string Run(List<string> args, string input, out int exitCode)
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SetAllParameter.exe");
            // args[0] is the program name, so it is replaced by the full path. Each argument is
            // quoted so that a path with spaces stays one argument.
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", string.Join(" ", new[] { program }.Concat(args.Skip(1)).Select(arg => "\"" + arg + "\"")));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            using (Process process = Process.Start(startInfo))
            {
                // Reading standard error in the background while standard output is read keeps
                // either pipe from filling and blocking the program.
                Task<string> error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output + error.Result;
            }
        }
    }
}
