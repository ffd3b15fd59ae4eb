using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Xunit;

// The program keeps singletons: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SetAllParameter.Tests
{
    /// <summary>
    /// A fresh copy of the sample data of stubs/sample, with the environment that the program and the
    /// stand-ins read (as the README's start sets it), and the one SetAllParameterDocument of the tests.
    /// </summary>
    internal static class Sample
    {
        internal static readonly string VpProject = "MYPJT";
        /// <summary>
        /// Walks up from the test binaries until a folder holding stubs/sample is found.
        /// </summary>
        internal static readonly string SampleFolder = FindSampleFolder(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// A new GUID per run, so runs never share or overwrite each other's copied data.
        /// </summary>
        internal static readonly string Root = Path.Combine(Path.GetTempPath(), "SetAllParameterTests-" + Guid.NewGuid().ToString("N"));
        internal static readonly string ProjectFolder = Path.Combine(Root, "CENTUM", "eng", "BKProject", "MYPJT");
        internal static readonly string DetailLogFolder = Path.Combine(Root, "ProgramData", Misc.DETAIL_LOG_FILE_FOLDER);
        internal static readonly string StopAtStart = "(stop right after the start)";

        private static readonly object messageLock = new object();
        private static readonly List<string> messages = new List<string>();
        private static readonly ManualResetEvent setEnded = new ManualResetEvent(false);
        private static SetAllParameterDocument document;
        private static string stopAt;

        /// <summary>
        /// Copies the whole sample tree under Root, keeping relative paths, and sets the
        /// environment before any document or program is used. Processes started later inherit
        /// these variables.
        /// </summary>
        static Sample()
        {
            foreach (string file in Directory.GetFiles(SampleFolder, "*", SearchOption.AllDirectories))
            {
                // The substring keeps the leading separator, so appending it to Root yields a
                // path.
                string copy = Root + file.Substring(SampleFolder.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Path.Combine(Root, "ProgramData"));
            Environment.SetEnvironmentVariable("CHRONUS_ENG_SERVER_DB", Path.Combine(Root, "EngServer.xml"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WELBETOR\CS3K\COMMON"))
            {
                key.SetValue("TOP", Path.Combine(Root, "CENTUM"));
            }
        }

        internal static Status LastStatus { get; private set; }

        /// <summary>
        /// The start line on the sample; args[0] is the program, as in Environment.GetCommandLineArgs().
        /// </summary>
        internal static List<string> StartArgs()
        {
            return new List<string> { "SetAllParameter.exe", "-ip", "127.0.0.1", "-po", "20101", "-cj", "pjt0001", "-j", "mypjt", "-u", "user1", "-wf", Path.Combine(Root, "work") };
        }

        /// <summary>
        /// The document of all tests: the program connects once (ExecuteHandler keeps its browsers).
        /// </summary>
        internal static SetAllParameterDocument Document
        {
            get
            {
                // Created on first use only; tests run one at a time, so no locking is needed
                // here.
                if (document == null)
                {
                    document = new SetAllParameterDocument(StartArgs().ToArray());
                    // Bound before any Start, so no message of the first set is missed.
                    document.BindNotifyEvent(OnNotifyUpdate);
                }
                return document;
            }
        }

        /// <summary>
        /// Sets the FCSs and waits for the end of the set; stops it at the first message that holds stopAtMessage,
        /// or right after the start with StopAtStart.
        /// </summary>
        /// <returns>the messages of the set</returns>
        internal static List<string> Set(string stopAtMessage, params string[] fcsNames)
        {
            lock (messageLock)
            {
                // The lock guards against OnNotifyUpdate adding messages at the same time.
                messages.Clear();
            }
            // stopAt and the event are set before Start, so the callbacks of this set see them.
            stopAt = stopAtMessage;
            setEnded.Reset();
            Assert.Equal(ErrorCode.Successful, Document.Start(fcsNames.ToList(), "tuning of the test"));
            // With StopAtStart, Stop is called as soon as Start returns, before any message is
            // matched.
            if (stopAtMessage == StopAtStart)
            {
                Document.Stop();
            }
            // Fails unless Finish or Cancelled arrives within 60 s.
            Assert.True(setEnded.WaitOne(TimeSpan.FromSeconds(60)));
            lock (messageLock)
            {
                // A copy, so later callbacks do not change the caller's list.
                return new List<string>(messages);
            }
        }

        internal static string ProjectFile(string fileName)
        {
            return Path.Combine(ProjectFolder, fileName);
        }

        internal static Dictionary<string, string> FcsValues(string fcsName)
        {
            // Each line is split at its first '=': "FIC100.SV=75" gives key "FIC100.SV", value
            // "75". A line without '=' or a repeated key throws.
            return File.ReadAllLines(ProjectFile(fcsName + ".fcs")).ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
        }

        /// <summary>
        /// Puts back the sample's data of the FCS.
        /// </summary>
        internal static void ResetFcs(string fcsName)
        {
            // Overwrites the copy, undoing writes of earlier tests.
            File.Copy(Path.Combine(SampleFolder, "CENTUM", "eng", "BKProject", "MYPJT", fcsName + ".fcs"), ProjectFile(fcsName + ".fcs"), true);
        }

        internal static string NewestDetailLog()
        {
            // The names carry fixed-width timestamps, so the last in ordinal order is the newest.
            return File.ReadAllText(Directory.GetFiles(DetailLogFolder, "SetAllTP-*.log").OrderBy(path => path).Last());
        }

        private static void OnNotifyUpdate(object sender, EventArgs e)
        {
            UpdateMessageCommand message = e as UpdateMessageCommand;
            UpdateStatusCommand status = e as UpdateStatusCommand;
            if (message != null)
            {
                lock (messageLock)
                {
                    messages.Add(message.AppendMessage);
                }
                if (stopAt != null && message.AppendMessage.Contains(stopAt))
                {
                    // Stop is called from inside the notify callback, on the first matching
                    // message only.
                    document.Stop();
                }
            }
            else if (status != null)
            {
                LastStatus = status.Status;
                // Other statuses are only recorded; just these two end the wait in Set.
                if (status.Status == Status.Finish || status.Status == Status.Cancelled)
                {
                    setEnded.Set();
                }
            }
        }

        private static string FindSampleFolder(string folder)
        {
            string sample = Path.Combine(folder, "stubs", "sample");
            // At the root, GetDirectoryName gives null and Path.Combine throws, so a missing
            // sample ends the search with an exception.
            return Directory.Exists(sample) ? sample : FindSampleFolder(Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar)));
        }
    }
}
