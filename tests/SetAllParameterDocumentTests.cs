using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Xunit;

namespace SetAllParameter.Tests
{
    public class SetAllParameterDocumentTests
    {
        [Fact]
        public void StartListsTheSupportedFcssSortedWithTheirWriteRight()
        {
            List<FcsModel> fcsModels = Sample.Document.FcsModels;

            // Sorted by name. FCS0103 is listed even though it has no write right.
            Assert.Equal(new[] { "FCS0101", "FCS0102", "FCS0103" }, fcsModels.Select(fcs => fcs.FcsName));
            Assert.Equal(new[] { true, true, false }, fcsModels.Select(fcs => fcs.HasAuthority));
            Assert.Equal("PLANT1", Sample.Document.ChronusProject);
        }

        [Fact]
        public void SetWritesTheParametersOfTheMasterModulesAndRecordsTheSet()
        {
            // The FCS data and both logs are reset, so the assertions see only this set.
            Sample.ResetFcs("FCS0101");
            File.Delete(Sample.ProjectFile("Audit.log"));
            File.Delete(Sample.ProjectFile("ChangeHistory.log"));

            List<string> messages = Sample.Set(null, "FCS0101", "FCS0102");

            Assert.Equal(Status.Finish, Sample.LastStatus);
            Dictionary<string, string> values = Sample.FcsValues("FCS0101");
            Assert.Equal("AUT", values["FIC100.MODE"]);
            Assert.Equal("75", values["FIC100.SV"]);
            Assert.Equal("25", values["FIC100.DL"]);
            Assert.Equal("90", values["FIC100.MH"]);
            Assert.Equal("120", values["FIC100.P"]);
            Assert.Equal("100", values["FIC100.OPHI"]);
            Assert.Equal("3", values["CAL200.DT[2]"]);
            Assert.Equal("7", values["CAL200.TBL[1,2]"]);
            Assert.Equal("0", values["TIC300.SV"]);
            Assert.Contains(@"  PLANT1\Area2\LIC400", messages);
            Assert.Equal("0", values["LIC400.SV"]);
            Assert.Contains(@"  PLANT1\Area1\TIC300, TIC300.SV", messages);
            Assert.Contains("Number of data items to set: 10", messages);
            Assert.Contains(@"Error: Data item does not exist (0x8ec6), PLANT1\Area1\FIC100, FIC100.VL, 5", messages);
            Assert.Contains(@"Error: Tag does not exist (0x8ec5), PLANT1\Area1\CAL200, FIC999.SV, 10", messages);
            Assert.Contains("Setting FCS0102 canceled: communication with the FCS failed", messages);
            Assert.Contains("Number of errors: 3", messages);

            string detailLog = Sample.NewestDetailLog();
            // Must be found and must come before the SV entry. If either is missing, IndexOf gives
            // -1 and the range check fails.
            int modeIndex = detailLog.IndexOf("FIC100.MODE,AUT");
            Assert.InRange(modeIndex, 0, detailLog.IndexOf("FIC100.SV,50%"));
            Assert.Contains("@----- SUCCEED = 8 ERROR = 3 WARNING = 0 ----", detailLog);
            Assert.Contains(",end,USER1,MYPJT", detailLog);
            string audit = File.ReadAllText(Sample.ProjectFile("Audit.log"));
            Assert.Contains("SetAllParameter,MYPJT,FCS0101,ENGINEER1,tuning of the test", audit);
            Assert.Contains("SetAllParameter,MYPJT,FCS0102,ENGINEER1,tuning of the test", audit);
            string changeHistory = File.ReadAllText(Sample.ProjectFile("ChangeHistory.log"));
            Assert.Contains("FCS0101,SetAllParameter", changeHistory);
            // FCS0102 is in the audit log but not in the change history, since its set was
            // canceled after the communication failure.
            Assert.DoesNotContain("FCS0102", changeHistory);
        }

        [Fact]
        public void StopSkipsTheFcssNotYetBegun()
        {
            // Stopping at the start of FCS0101 lets that FCS complete, but FCS0102 is never begun.
            List<string> messages = Sample.Set("Setting FCS0101 started", "FCS0101", "FCS0102");

            Assert.Equal(Status.Cancelled, Sample.LastStatus);
            Assert.Contains(messages, message => message.StartsWith("Setting FCS0101 completed"));
            Assert.DoesNotContain(messages, message => message.StartsWith("Setting FCS0102"));
            Assert.Contains(messages, message => message.StartsWith("Set all parameters stopped."));
            Assert.Contains(",stop,USER1,MYPJT", Sample.NewestDetailLog());

            // Stopping right after Start still ends Cancelled without beginning FCS0102.
            messages = Sample.Set(Sample.StopAtStart, "FCS0101", "FCS0102");

            Assert.Equal(Status.Cancelled, Sample.LastStatus);
            Assert.DoesNotContain(messages, message => message.StartsWith("Setting FCS0102"));
        }

        /// <summary>
        /// Each row replaces a Project.ini setting. The first row leaves it unchanged, as FCS0103
        /// already lacks the write right in the sample.
        /// </summary>
        [Theory]
        [InlineData("FCS0103", "ComMode=0", "ComMode=0", "Setting FCS0103 canceled: user USER1 has no write permission of AD access control")]
        [InlineData("FCS0101", "FdaDeniedStations=", "FdaDeniedStations=FCS0101", "Setting FCS0101 canceled: engineer ENGINEER1 has no write permission of VP access control")]
        [InlineData("FCS0101", "ComMode=0", "ComMode=1", "Setting FCS0101 canceled: the FCS is not working")]
        public void SetSkipsAnFcsThatMayNotBeWrittenOrIsNotWorking(string fcsName, string setting, string changedSetting, string message)
        {
            string settingsFile = Sample.ProjectFile("Project.ini");
            string settings = File.ReadAllText(settingsFile);
            Sample.ResetFcs(fcsName);
            Dictionary<string, string> values = Sample.FcsValues(fcsName);
            List<string> messages;
            try
            {
                File.WriteAllText(settingsFile, settings.Replace(setting, changedSetting));
                messages = Sample.Set(null, fcsName);
            }
            finally
            {
                // Restored in finally, so later tests see the original settings even when Set
                // fails.
                File.WriteAllText(settingsFile, settings);
            }

            Assert.Contains(message, messages);
            // The skipped FCS keeps every value.
            Assert.Equal(values, Sample.FcsValues(fcsName));
            // Skipping an FCS still ends the set as Finish, not Cancelled.
            Assert.Equal(Status.Finish, Sample.LastStatus);
        }
    }
}
