/*
 * Drives one parameter set on chosen FCSs from the console. After a single-instance check it
 * builds a SetAllParameterDocument from the command line, checks the VP project and System View,
 * lists each FCS with its write permission, and reads FCS names and a reason from standard input.
 * OnNotifyUpdate prints the document's updates and signals the shared setEnded event on status
 * Finish or Cancelled, while Main waits on that event and a background thread watches input for
 * "stop". Main returns 1 on any failure and 0 once the set has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter
{
    /// <summary>
    /// Console start of SetAllParameter.
    /// </summary>
    public class Program
    {
        private static readonly string MutexName = "Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter";
        /// <summary>
        /// Usage text that follows the first line of an ArgumentException message when the command
        /// line is rejected.
        /// </summary>
        private static readonly string StartLine = "SetAllParameter.exe -ip <server address> -po <port> -cj <Chronus project id> -j <VP project> -u <user> -wf <working folder>";

        /// <summary>
        /// Set when the set ends in status Finish or Cancelled.
        /// </summary>
        private static ManualResetEvent setEnded = new ManualResetEvent(false);

        public static int Main(string[] args)
        {
            Mutex instanceMutex;
            if (!EnvironmentChecker.CheckSingleInstance(MutexName, out instanceMutex))
            {
                return FailStart(string.Empty, "SetAllParameter is already running.", ErrorCode.Error_Other_Exception);
            }

            SetAllParameterDocument document;
            try
            {
                // Parses the full command line, whose first element is the program path, not args.
                // The catches below log an ArgumentException as a parameter error and an
                // InvalidOperationException as an AD communication error.
                document = new SetAllParameterDocument(Environment.GetCommandLineArgs());
            }
            catch (ArgumentException ex)
            {
                // Only the first line of the exception message is shown, followed by the usage
                // line.
                return FailStart(string.Empty, ex.Message.Split('\n')[0] + Environment.NewLine + "Start: " + StartLine, ErrorCode.Error_Parameter);
            }
            catch (InvalidOperationException ex)
            {
                // document was never assigned, so a fresh ArgsParser over the same command line
                // supplies the project name for the log entry.
                return FailStart(new ArgsParser(Environment.GetCommandLineArgs()).SubProjectName, ex.Message, ErrorCode.Error_Communication_AD);
            }

            // Disposes the document on every return inside this block, the early failures
            // included.
            using (document)
            {
                if (!EnvironmentChecker.CheckSubProject(document.VpProject))
                {
                    return FailStart(string.Empty, string.Format("VP project {0} does not exist.", document.VpProject), ErrorCode.Error_Parameter);
                }
                if (!EnvironmentChecker.CheckSystemView())
                {
                    return FailStart(document.VpProject, "System View is not logged on.", ErrorCode.Error_SystemView_Not_Start);
                }

                // This must happen before Start, because OnNotifyUpdate is the only code that sets
                // setEnded, and without it the WaitOne below would never return.
                document.BindNotifyEvent(OnNotifyUpdate);
                foreach (FcsModel fcs in document.FcsModels)
                {
                    Console.WriteLine("{0} {1}", fcs.FcsName, fcs.HasAuthority ? "(write permitted)" : "(no write permission)");
                }
                // Null only when standard input ends; Main then returns 1 without logging.
                List<string> selectedFcs = ReadFcsSelection(document.FcsModels);
                if (selectedFcs == null)
                {
                    return 1;
                }
                Console.WriteLine("Reason:");
                string reason = Console.ReadLine() ?? string.Empty;

                // A failed Start also returns 1 without going through FailStart.
                if (document.Start(selectedFcs, reason) != ErrorCode.Successful)
                {
                    return 1;
                }
                // A line reading "stop", with surrounding spaces ignored, calls document.Stop.
                // Once input ends the loop exits and no stop can be asked any more.
                Thread stopReader = new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        if (line.Trim() == "stop")
                        {
                            document.Stop();
                        }
                    }
                });
                // This thread is usually blocked in ReadLine, so it is made a background thread to
                // keep it from holding the process open after Main returns.
                stopReader.IsBackground = true;
                stopReader.Start();
                // Blocks until OnNotifyUpdate sees status Finish or Cancelled.
                setEnded.WaitOne();

                if (LaunchTpSaveToolHandler.GetInstance().NeedStartTpSaveTool)
                {
                    LaunchTpSaveToolHandler.GetInstance().LaunchTpSaveTool(document.VpProject);
                }
            }
            // Keeps the mutex reachable up to here, so the garbage collector cannot reclaim it and
            // free the named mutex while the set runs.
            GC.KeepAlive(instanceMutex);
            return 0;
        }

        /// <summary>
        /// Asks for the FCSs to set until every name is in the FCS list.
        /// </summary>
        /// <returns>selected FCS names, null when the input ends</returns>
        private static List<string> ReadFcsSelection(List<FcsModel> fcsModels)
        {
            while (true)
            {
                Console.WriteLine("FCSs to set (names separated by spaces or commas):");
                string line = Console.ReadLine();
                if (line == null)
                {
                    return null;
                }
                // Splits on spaces and commas and drops exact, case-sensitive duplicates. For
                // example, "F01, F02 F01" gives F01 and F02.
                List<string> selectedFcs = line.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
                // Finds the first name that matches no FcsName exactly. Write permission is not
                // checked, so FCSs without it are accepted.
                string unknownFcs = selectedFcs.FirstOrDefault(name => !fcsModels.Any(fcs => fcs.FcsName == name));
                if (selectedFcs.Count == 0)
                {
                    Console.WriteLine("Choose at least one FCS.");
                }
                else if (unknownFcs != null)
                {
                    Console.WriteLine("{0} is not in the FCS list.", unknownFcs);
                }
                else
                {
                    return selectedFcs;
                }
            }
        }

        /// <summary>
        /// Each known event type prints one line. Any other EventArgs is ignored.
        /// </summary>
        private static void OnNotifyUpdate(object sender, EventArgs e)
        {
            if (e is UpdateMessageCommand)
            {
                Console.WriteLine(((UpdateMessageCommand)e).AppendMessage);
            }
            else if (e is UpdateProgressCommand)
            {
                Console.WriteLine("Progress: {0}%", ((UpdateProgressCommand)e).Progress);
            }
            else if (e is UpdateStatusCommand)
            {
                Status status = ((UpdateStatusCommand)e).Status;
                Console.WriteLine("Status: {0}", status);
                // Other statuses are only printed and leave Main waiting.
                if (status == Status.Finish || status == Status.Cancelled)
                {
                    setEnded.Set();
                }
            }
            else if (e is ShownMessageBoxCommand)
            {
                // Only prints. setEnded stays unset, so Main goes on waiting for Finish or
                // Cancelled.
                Console.WriteLine("Communication with the AD server failed. The set was stopped.");
            }
        }

        /// <summary>
        /// Writes the message to stderr and to the engineering log under the given project and
        /// code. It returns 1 so that callers can return its result directly.
        /// </summary>
        private static int FailStart(string vpProject, string message, uint errorCode)
        {
            Console.Error.WriteLine(message);
            EngLogWriter.OutputEngLog(vpProject, EngLogType.Error, message, errorCode);
            return 1;
        }
    }
}
