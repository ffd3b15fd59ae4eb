/*
 * Checks EnvironmentChecker's start checks against the sample project, and the records that
 * EngLogWriter appends to the project's Error.log and Debug.log.
 */
using System.IO;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Xunit;

namespace SetAllParameter.Tests
{
    public class EnvironmentTests
    {
        [Fact]
        public void StartChecksTheVpProjectAndTheSystemViewLogon()
        {
            string settingsFile = Sample.ProjectFile("Project.ini");
            string settings = File.ReadAllText(settingsFile);

            Assert.False(EnvironmentChecker.CheckSubProject("NOPJT"));
            Assert.True(EnvironmentChecker.CheckSubProject(Sample.VpProject));
            Assert.True(EnvironmentChecker.CheckSystemView());
            // Project.ini is edited in place, so the finally block puts its text back for the
            // tests that run after this one.
            try
            {
                File.WriteAllText(settingsFile, settings.Replace("SystemViewLogon=1", "SystemViewLogon=0"));
                Assert.False(EnvironmentChecker.CheckSystemView());
            }
            finally
            {
                File.WriteAllText(settingsFile, settings);
            }
        }

        [Fact]
        public void EngLogHoldsAnErrorAndADebugRecord()
        {
            EngLogWriter.OutputEngLog(Sample.VpProject, EngLogType.Error, "start failed", 0x20310003);
            EngLogWriter.OutputEngLog(Sample.VpProject, EngLogType.Debug, "send period 320 ms", 0);

            // The expected texts follow the stub's record formats: program id, code and message
            // for an error, and level, program id and message for debug.
            Assert.Contains("0x3303,0x20310003,start failed", File.ReadAllText(Sample.ProjectFile("Error.log")));
            Assert.Contains(",4,0x3303,send period 320 ms", File.ReadAllText(Sample.ProjectFile("Debug.log")));
        }
    }
}
