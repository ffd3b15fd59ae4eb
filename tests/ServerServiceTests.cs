/*
 * Checks one full server session: connect to a local endpoint with a working folder, list
 * projects, open one, then use the bulk and revision accessors before disconnecting. Connect,
 * GetProjectList and OpenProject run in that order before either accessor is used. The assertions
 * cover three results: the tuning parameter path derived from an alarm attribute path, the label
 * recorded in EngServer.xml under Sample.Root, and the overwrite of a planted local file.
 */
using System.Collections.Generic;
using System.IO;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Welbetor.IA.iPCS.ChronusENG.Services;
using Welbetor.IA.iPCS.ChronusENG.Services.Revision.Label;
using Xunit;

namespace SetAllParameter.Tests
{
    public class ServerServiceTests
    {
        [Fact]
        public void LabelLatestFilesAndTuningParameterUrpAfterOpenProject()
        {
            string workingFolder = Path.Combine(Sample.Root, "latest");
            string localCopy = Path.Combine(workingFolder, "AM", "Area1", "FIC100", "TuningParameter.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(localCopy));
            // Planting stale text lets the DATA_ITEM assertion prove that GetLatest really
            // overwrote this local copy.
            File.WriteAllText(localCopy, "stale copy");
            ServerService service = new ServerService();
            Assert.True(service.Connect("127.0.0.1", "20101", workingFolder));
            Assert.True(service.GetProjectList());
            Assert.True(service.OpenProject("pjt0001"));

            // The input names AlarmAttribute.xml, and the expected result keeps the
            // AM\Area1\FIC100 folder but uses TuningParameter.xml as the file name.
            Urp tuningParameterUrp = service.BulkServiceAccessor.GetTuningParameterUrp(new Urp(@"AM\Area1\FIC100\AlarmAttribute.xml"));
            bool labelSet = service.RevisionServiceAccessor.SetLabel(new ChangeableLabelInfo("TUNING-1", "set all parameters"));
            bool latestGot = service.RevisionServiceAccessor.GetLatest(new List<Urp> { tuningParameterUrp });
            // Disconnecting before the assertions lets IsConnected be checked as false afterwards.
            service.Disconnect();

            Assert.Equal(@"AM\Area1\FIC100\TuningParameter.xml", tuningParameterUrp.RelativePath);
            Assert.True(labelSet);
            Assert.Contains("name=\"TUNING-1\"", File.ReadAllText(Path.Combine(Sample.Root, "EngServer.xml")));
            Assert.True(latestGot);
            Assert.Contains("DATA_ITEM=\"MODE\"", File.ReadAllText(localCopy));
            Assert.False(service.IsConnected);
        }
    }
}
