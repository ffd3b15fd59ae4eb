using System.IO;
using System.Linq;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Xunit;

namespace SetAllParameter.Tests
{
    public class TaskRecordWriterTests
    {
        [Fact]
        public void DetailLogHoldsTheRecordsAndAtMostTenLogFilesAreKept()
        {
            Directory.CreateDirectory(Sample.DetailLogFolder);
            for (int i = 1; i <= 12; i++)
            {
                File.WriteAllText(Path.Combine(Sample.DetailLogFolder, string.Format("SetAllTP-20200101_0000{0:D2}.log", i)), "old");
            }
            TaskRecordWriter writer = TaskRecordWriter.GetInstance();

            writer.Initialize("USER1", Sample.VpProject);
            writer.InitializeFCSRecords("FCS0101");
            writer.AppendRecord(RecordType.SuccessfulRecord, "PLANT1", @"\Area1\FIC100", "FIC100", "SV", "50%");
            writer.AppendRecord(RecordType.ErrorRecord, "Tag does not exist", "8ec5", "PLANT1", @"\Area1\CAL200", "FIC999", "SV", "10");
            writer.FinalizeFCSRecoreds("FCS0101");
            string fcsRecords = writer.GetFCSRecords();
            writer.AppendRecord(RecordType.OutputFDALogError);
            writer.Finalize(false);

            Assert.True(writer.WriteToFile());
            Assert.Contains(@"SUCCEED,PLANT1\Area1\FIC100,FIC100.SV,50%", fcsRecords);
            Assert.Contains(@"ERROR:Tag does not exist(0x8ec5),PLANT1\Area1\CAL200,FIC999.SV,10", fcsRecords);
            Assert.Contains("@----- SUCCEED = 1 ERROR = 1 WARNING = 0 ----", fcsRecords);
            Assert.DoesNotContain("Fail to put log to FDA Audit Trail DB", fcsRecords);
            string[] logFiles = Directory.GetFiles(Sample.DetailLogFolder, "SetAllTP-*.log").OrderBy(path => path).ToArray();
            Assert.Equal(10, logFiles.Length);
            Assert.DoesNotContain(logFiles, path => path.EndsWith("SetAllTP-20200101_000003.log"));
            string detailLog = File.ReadAllText(logFiles.Last());
            Assert.Contains(",start,USER1,MYPJT", detailLog);
            Assert.Contains(fcsRecords.Split('\n')[1].Trim(), detailLog);
            Assert.Contains("Fail to put log to FDA Audit Trail DB", detailLog);
            Assert.Contains(",end,USER1,MYPJT", detailLog);
        }
    }
}
