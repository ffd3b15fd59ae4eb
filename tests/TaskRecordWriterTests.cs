/*
 * Checks that TaskRecordWriter prunes old SetAllTP detail logs, keeping ten. It also checks that a
 * log that cannot be deleted is skipped without failing the write, and that an FDA audit error
 * goes to the detail log but not to the FCS records.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Xunit;

namespace SetAllParameter.Tests
{
    public class TaskRecordWriterTests
    {
        [Fact]
        public void AtMostTenDetailLogsAreKeptAnOldOneThatCannotBeDeletedIsLeftAndTheFdaErrorIsNotAnFcsRecord()
        {
            Directory.CreateDirectory(Sample.DetailLogFolder);
            // Twelve old logs, stamped 01 to 12 with zero padding, so that name order is age
            // order.
            for (int i = 1; i <= 12; i++)
            {
                File.WriteAllText(Path.Combine(Sample.DetailLogFolder, string.Format("SetAllTP-20200101_0000{0:D2}.log", i)), "old");
            }
            TaskRecordWriter writer = TaskRecordWriter.GetInstance();

            writer.Initialize("USER1", Sample.VpProject);
            writer.InitializeFCSRecords("FCS0101");
            writer.FinalizeFCSRecoreds("FCS0101");
            writer.AppendRecord(RecordType.OutputFDALogError);
            string fcsRecords = writer.GetFCSRecords();
            writer.Finalize(false);

            Assert.True(writer.WriteToFile());
            Assert.DoesNotContain("Fail to put log to FDA Audit Trail DB", fcsRecords);
            // Twelve old logs plus the new one make 13, and keeping ten removes 01, 02 and 03. The
            // test expects the new log to sort last by name.
            string[] logFiles = Directory.GetFiles(Sample.DetailLogFolder, "SetAllTP-*.log").OrderBy(path => path).ToArray();
            Assert.Equal(10, logFiles.Length);
            Assert.DoesNotContain(logFiles, path => path.EndsWith("SetAllTP-20200101_000003.log"));
            Assert.Contains("Fail to put log to FDA Audit Trail DB", File.ReadAllText(logFiles.Last()));

            // An old log that may not be deleted (immutable even for root) stays, and the log is still written.
            Process.Start("chattr", string.Format("+i \"{0}\"", logFiles.First())).WaitForExit();
            // The immutable flag now blocks deleting the oldest remaining log (04). The second
            // write makes 11 logs and cannot remove 04, so 11 stay.
            try
            {
                Assert.True(writer.WriteToFile());
            }
            finally
            {
                // Clearing the flag in finally lets the folder be removed later even when the
                // assertion fails.
                Process.Start("chattr", string.Format("-i \"{0}\"", logFiles.First())).WaitForExit();
            }
            Assert.Equal(11, Directory.GetFiles(Sample.DetailLogFolder, "SetAllTP-*.log").Length);
        }
    }
}
