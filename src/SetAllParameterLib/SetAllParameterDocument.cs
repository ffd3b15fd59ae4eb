/*
 * Runs a parameter-setting job against a set of FCS stations, reached through a server connection
 * made in the constructor. A caller constructs the document with command-line arguments, binds one
 * notification handler, then calls Start with the chosen FCS names and a reason. Start hands the
 * list to a worker thread; for each FCS the worker checks access rights and whether the station is
 * working, reads TP items, writes them back, and sets a label. Along the way it writes output
 * messages, task records, FDA logs and engineering history, and reports progress and status
 * through the bound handler. Stop sets a flag under a shared lock that the worker reads before
 * each FCS, and Dispose disconnects from the server.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Welbetor.IA.iPCS.ChronusENG.Services;
using Welbetor.IA.iPCS.Platform.Infra.Common;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterResource;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib {
    /// <summary>
    /// Holds the connection, the FCS list from the server, and the state the caller thread and the
    /// worker thread share: the stop flag and the bound handler.
    /// </summary>
    public class SetAllParameterDocument : IDisposable
    {
        // Connection parameter
        private string chronusProject;
        /// <summary>
        /// Set only at the end of the constructor from the connected handler's project name;
        /// ExecuteMain uses it to initialize the output message writer.
        /// </summary>
        public string ChronusProject
        {
            get { return this.chronusProject; }

        }
        private string vpProject;
        /// <summary>
        /// Taken from the parsed arguments; passed to every log, permission and station check as
        /// the project name.
        /// </summary>
        public string VpProject
        {
            get { return this.vpProject; }
        }
        private string server;
        public string Server
        {
            get { return this.server; }
        }
        private string port;
        /// <summary>
        /// Returns user, which is declared just below; port has no accessor and is used only for
        /// the connect call in the constructor.
        /// </summary>
        public string User
        {
            get { return this.user; }
        }
        private string user;

        /// <summary>
        /// Filled through the out parameter of GetFcsList; if that call fails the constructor
        /// throws, so a constructed document always has the list.
        /// </summary>
        private List<FcsModel> fcsModels;
        public List<FcsModel> FcsModels
        {
            get { return this.fcsModels; }
        }

        // Variable for bind notify event
        private bool eventHaveBinding;

        // Variable for executing
        private Thread executeThread;
        /// <summary>
        /// Raised directly with no null check from Start, Stop, NotifyProgress and ExecuteMain, so
        /// BindNotifyEvent must be called before any of them or the call throws
        /// NullReferenceException.
        /// </summary>
        private event DisplayUpdateEventHandler NotifyUpdate;

        /// <summary>
        /// Overwritten by each Start and passed as the reason text with every FCS's FDA log.
        /// </summary>
        private string reason = string.Empty;
        public string Reason
        {
            get { return this.reason; }
            set { this.reason = value; }
        }

        /// <summary>
        /// The one object that guards StopRequested between the caller's Start and Stop and the
        /// worker's per-FCS check.
        /// </summary>
        private LockObject lockInstance = new LockObject();

        // Constractor and Destructor
        public SetAllParameterDocument(string[] args) {

            // Parse Arg
            ArgsParser argParser = null;
            // A parse failure is rethrown as a new ArgumentException whose message is the original
            // exception's full ToString text.
            try {
                argParser = new ArgsParser(args);
            } catch (ArgumentException inputExc) {
                throw new ArgumentException(inputExc.ToString());
            }
            this.vpProject = argParser.SubProjectName;
            this.server = argParser.ServerAddress;
            this.port = argParser.PortNumber;
            this.user = argParser.UserName;
            // Connect to chronus Server
            bool isConnectChronus = ExecuteHandler.GetInstance().Connect(argParser.ProjectId, vpProject, server, port, user, argParser.WorkingFolder);
            // No disconnect is needed here because the connection was never made.
            if (!isConnectChronus) { // If failed to connect chronus server
                throw new InvalidOperationException("Fail to connect Chronus Server");
            }
            // A failure here disconnects first: the constructor is about to throw, so no object
            // exists to be disposed later, and the open connection would otherwise stay up.
            uint setFcsListResult = ExecuteHandler.GetInstance().GetFcsList(out this.fcsModels);
            if (setFcsListResult != ErrorCode.Successful) {// If failed to get FCS list 
                ExecuteHandler.GetInstance().Disconnect();
                throw new InvalidOperationException("Fail to get FCS list");
            }
            // Set chronusProject name
            this.chronusProject = ExecuteHandler.GetInstance().ChronusProjectName;
        }

        /// <summary>
        /// The finalizer disconnects and ends logging too, since Dispose does the same work
        /// whatever the disposing flag is.
        /// </summary>
        ~SetAllParameterDocument() {
            Dispose(false);
        }

        private bool m_disposed = false;
        /// <summary>
        /// m_disposed ensures the disconnect and the end-of-log call run once, whether Dispose or
        /// the finalizer gets there first.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!m_disposed) {
                ExecuteHandler.GetInstance().Disconnect();
                CBKECommonWrapper.BKCEndLogFunc();
                m_disposed = true;
            }
        }

        public void Dispose() {
            Dispose(true);
            // Suppressing finalization keeps the finalizer from repeating the cleanup after an
            // explicit Dispose.
            GC.SuppressFinalize(this);
        }

        #region TP Set bridge function
        /// <summary>
        /// Only the first handler is accepted; later calls return false and register nothing. The
        /// same handler is also given to the output message writer and execute handler singletons,
        /// so all three report through one callback.
        /// </summary>
        public bool BindNotifyEvent(DisplayUpdateEventHandler handler) {
            if (this.eventHaveBinding) {// If already binding
                return false;
            }
            this.eventHaveBinding = true;
            this.NotifyUpdate += handler;
            OutputMessageWriter.GetInstance().BindNotifyEvent(handler);
            ExecuteHandler.GetInstance().BindNotifyEvent(handler);
            return true;
        }

        /// <summary>
        /// Returns as soon as the worker thread has started, not when the job ends; the outcome
        /// arrives later as a Finish or Cancelled status. Running is sent on the caller's thread
        /// before the thread starts, so it is sent even when starting fails.
        /// </summary>
        public uint Start(List<string> FCSs, string reason) {
            this.reason = reason;

            // Kind up with stoping
            lock (lockInstance) {
                // Clearing the flag under the lock keeps a Stop left over from an earlier run from
                // cancelling this run at its first FCS.
                this.lockInstance.StopRequested = false;
            }

            this.NotifyUpdate(this, new UpdateStatusCommand(Status.Running));
            uint retVal = ErrorCode.Successful;
            this.executeThread = new Thread(new ParameterizedThreadStart(this.ExecuteMain));
            try {
                this.executeThread.Start(FCSs);
            } catch (OutOfMemoryException exc) {
                this.executeThread = null;
                retVal = ErrorCode.Error_Thread_Start_Failed;
                Logger.SetExceptionLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.NORMAL, 0, this.GetType().FullName, exc);
            }
            return retVal;
        }

        /// <summary>
        /// Only requests a stop. The worker checks the flag at the top of each FCS iteration, so
        /// the FCS being processed finishes before the loop breaks. WaitCancel is raised while the
        /// lock is held, so the handler runs inside it.
        /// </summary>
        public void Stop() {


            lock (lockInstance) {
                this.lockInstance.StopRequested = true;
                this.NotifyUpdate(this, new UpdateStatusCommand(Status.WaitCancel));
            }

        }
        #endregion

        #region Execute fuction
        /// <summary>
        /// Worker body. The order is: initialize the writers, initialize the data-item setting,
        /// loop over the FCSs, terminate the setting in finally, write the detail log, report the
        /// result, then reset progress and send the final status.
        /// </summary>
        private void ExecuteMain(object para) {
            OutputMessageWriter.GetInstance().Initialize(this.chronusProject, this.vpProject);

            // Start always passes a List<string>, so the as-cast gets the caller's FCS list.
            List<string> FCSs = para as List<string>;
            TaskRecordWriter.GetInstance().Initialize(this.user, this.vpProject);
            OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetProjectStart, "");
            OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.Separator, "");

            bool bCanceledFlag = false;
            try {
                // When initialization fails the loop is skipped and bCanceledFlag stays false, so
                // the run is still reported as complete and ends with Finish.
                if (InitializeSetting(FCSs) == ErrorCode.Successful) {
                    ReadAndWriteAllTpItems(FCSs, ref bCanceledFlag);
                } else {// If VLnet communication failed
                    OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.InitSettingError, null);
                    OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.Separator, "");
                    Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.NORMAL, 0, this.GetType().FullName, "VLNet communication failed");
                    TaskRecordWriter.GetInstance().AppendRecord(RecordType.InitSettingError, null);
                }
            } catch (Exception except) {
                // Any exception from initialization or the loop is logged and swallowed; the
                // detail log and result reporting below still run, and the flag keeps whatever
                // value the loop set before the throw.
                Logger.SetExceptionLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.NORMAL, ErrorCode.BKEERR_DATAITEMSET_INTERNALERROR, System.Reflection.MethodBase.GetCurrentMethod().ToString(), except);
            } finally {
                // Runs in finally, so termination is attempted even when InitializeSetDataItem
                // failed or an exception escaped.
                if (CBKEUtilDataItemSetWrapper.TerminateSetDataItem() != Misc.SUCCEED) {
                    Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.NORMAL, ErrorCode.BKEERR_DATAITEMSET_TERMINATEERROR, this.GetType().FullName, "Terminate DataItem set failed");
                }
            }

            // Write detail log
            WriteLogToDetailLog(bCanceledFlag);
            // Get error result
            OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetParameterErrorDeclare, "");
            OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.Separator, "");

            // Show result
            if (bCanceledFlag) { // If cancel
                // On cancel, progress is not raised to 100; only the reset to 0 below follows.
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetProjectStop, "");
                EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_STOP, "", "", "Stop Set all parameters");
            } else {// If not cancel
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetProjectComplete, "");
                this.NotifyProgress(FCSs, string.Empty, ProgressStatus.End);
            }

            // Clear progress bar
            Thread.Sleep(Misc.WAIT_TIME_PROGRESS);
            // Resetting to 0 comes after a wait of WAIT_TIME_PROGRESS, so the final progress value
            // stays visible for that long.
            this.NotifyProgress(FCSs, string.Empty, ProgressStatus.Inital);
            // The last status sent: Cancelled only when the loop saw a stop request, otherwise
            // Finish.
            this.NotifyUpdate(this, new UpdateStatusCommand((bCanceledFlag ? Status.Cancelled : Status.Finish)));
        }


        /// <summary>
        /// Two steps in order. If the data-item setting fails to initialize, the method logs and
        /// returns Error_Communication_FCS; if the TP item reader fails, it returns Error_Unknown
        /// without logging. The caller only tests for Successful.
        /// </summary>
        private uint InitializeSetting(List<string> fcsList) {
            if (CBKEUtilDataItemSetWrapper.InitializeSetDataItem() != Misc.SUCCEED) {
                Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.NORMAL, ErrorCode.BKEERR_DATAITEMSET_INITERROR, this.GetType().FullName, "Error on InitializeSetDataItem()");
                return ErrorCode.Error_Communication_FCS;
            }

            if (!ExecuteHandler.GetInstance().InitializeTpItemReader(fcsList)) {
                return ErrorCode.Error_Unknown;
            }

            return ErrorCode.Successful;
        }

        #endregion

        #region Set TpItem

        /// <summary>
        /// Processes one FCS: permission check, station check, read, then write. Each failure
        /// writes a message, a task record, an engineering history entry and a log line before
        /// returning a code.
        /// </summary>
        private uint ReadAndWriteTpItemInFcs(List<string> fcsList, string fcsName) {
            uint retVal = 0;
            bool hasPermission = false;

            // Check AD access control
            retVal = this.CheckStationWritePermission(fcsName, ref hasPermission);
            // Any failure of the access-right query itself is reported as an AD communication
            // failure, and its code is returned unchanged.
            if (retVal != ErrorCode.Successful) {
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.CanceledByADCommunication, fcsName);
                TaskRecordWriter.GetInstance().AppendRecord(RecordType.ADServerCommunicationError, "");
                // Output Eng log
                EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_ONLINE_START, "", fcsName, "Canceled. Communication failed with AD Server");
                Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.FAILURE, 0, this.GetType().FullName, string.Format("Error in get AD access permission of {0}", fcsName));
                return retVal;
            }
            // The denial messages and records were already written by CheckStationWritePermission,
            // so this only returns the code.
            if (!hasPermission) {
                return ErrorCode.Error_No_Permission;
            }

            //Check if chosen FCS is working
            if (!this.IsStationWorking(fcsName)) {
                // A station that is not working is treated as an FCS communication failure.
                retVal = ErrorCode.Error_Communication_FCS;
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.FcsIsNotWorking, fcsName);
                TaskRecordWriter.GetInstance().AppendRecord(RecordType.FCSNoWorking, "");
                // Output Eng log
                EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_ONLINE_START, "", fcsName, "Canceled. Communication failed with FCS");
                Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.FAILURE, 0, this.GetType().FullName, string.Format("{0} is no working", fcsName));
                return retVal;
            }

            // Read data from DBs
            List<DataItemInfo> tpDbDataList = null;
            retVal = ExecuteHandler.GetInstance().ReadTpItems(fcsList, fcsName, out tpDbDataList);
            // Reading progress is reported after the read, whether or not it succeeded. Example: 4
            // FCSs, index 1 gives 1*25 + 25*0.2 = 30.
            this.NotifyProgress(fcsList, fcsName, ProgressStatus.Reading);
            if (retVal == ErrorCode.Successful) {
                // A write failure replaces the read's Successful code with
                // Error_Communication_FCS.
                if (!ExecuteHandler.GetInstance().WriteTpItems(fcsList, fcsName, tpDbDataList)) {
                    OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.CanceledByFCSCommunication, fcsName);
                    TaskRecordWriter.GetInstance().AppendRecord(RecordType.FCSCommunicationError, "");
                    // Output Eng log
                    EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_ONLINE_START, "", fcsName, "Canceled. Communication failed with FCS");
                    Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.NORMAL, ErrorCode.BKEERR_DATAITEMSET_COMERROR, this.GetType().FullName, string.Format("Can not communicate with {0}", fcsName));
                    retVal = ErrorCode.Error_Communication_FCS;
                }
            } else {// If Communication error with AD server
                // A read failure returns the read's own code, reported as an AD communication
                // failure.
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.CanceledByADCommunication, fcsName);
                TaskRecordWriter.GetInstance().AppendRecord(RecordType.ADServerCommunicationError, "");
                // Output Eng log
                EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_ONLINE_START, "", fcsName, "Canceled. Communication failed with AD server");
                Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.NORMAL, 0, this.GetType().FullName, string.Format("Error in ReadTPItems {0}", fcsName));
            }
            return retVal;
        }

        /// <summary>
        /// Visits the FCSs in list order and sets bCancelledFlag through ref when a stop is seen.
        /// It also leaves the loop after an AD communication error, but without marking the run
        /// cancelled.
        /// </summary>
        private void ReadAndWriteAllTpItems(List<string> fcsList, ref bool bCancelledFlag) {
            uint retVal;

            foreach (string fcsName in fcsList) {

                // Check cancel
                lock (lockInstance) {
                    // Checked at the top of each iteration, so an FCS that has started is never
                    // cut short.
                    if (this.lockInstance.StopRequested) {
                        bCancelledFlag = true;
                        break;
                    }
                }

                // Initialize TaskRecordWriter
                TaskRecordWriter.GetInstance().InitializeFCSRecords(fcsName);

                // Output combine log
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetFcsStart, fcsName);
                // Start and end log lines use the form project:fcs:phase.
                Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.INFORMATION, 0, this.GetType().FullName, string.Format("{0}:{1}:{2}", this.vpProject, fcsName, Misc.BKC_HIST_PHASE_START));
                EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Load, Misc.BKC_HIST_PHASE_START, Misc.BKC_HIST_LOAD_TYPE_ONLINE, fcsName, string.Empty);

                // Read Tp item
                retVal = ReadAndWriteTpItemInFcs(fcsList, fcsName);
                // Setting progress is sent after every FCS, whatever its outcome:
                // (index+1)*100/count, so the 3rd of 4 gives 75.
                this.NotifyProgress(fcsList, fcsName, ProgressStatus.Setting);

                // A label is set only after a successful read and write; a label failure is
                // recorded, but SetFcsComplete is still written.
                if (retVal == ErrorCode.Successful) {
                    // Output message about start set label
                    retVal = ExecuteHandler.GetInstance().SetLabelToFCS(fcsName);
                    if (retVal != ErrorCode.Successful) {
                        OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetLabelFailed, fcsName);
                        TaskRecordWriter.GetInstance().AppendRecord(RecordType.SetLabelFailed, string.Empty);
                        EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_ONLINE_START, "", fcsName, string.Format("Fail to set label for {0}", fcsName));
                    }
                    // Output message about complete set fcs
                    OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetFcsComplete, fcsName);
                } else {// If there is error in Read and write TpItem
                    // Any failure from ReadAndWriteTpItemInFcs ends this FCS with the
                    // exceptional-complete message.
                    OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetFcsExceptionalComplete, fcsName);
                }

                // Finalize TPWriter
                TaskRecordWriter.GetInstance().FinalizeFCSRecoreds(fcsName);

                // The FDA log is written after the FCS records are finalized, so it carries that
                // FCS's full record text.
                WriteFCSLogToFDALog(fcsName);
                Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.INFORMATION, 0, this.GetType().FullName, string.Format("{0}:{1}:{2}", this.vpProject, fcsName, Misc.BKC_HIST_PHASE_END));
                EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Load, Misc.BKC_HIST_PHASE_END, Misc.BKC_HIST_LOAD_TYPE_ONLINE, fcsName, string.Empty);
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.Separator, "");

                // Stop executing when AD communcation error is occur
                if (retVal == ErrorCode.Error_Communication_AD) {

                    // When the FCS result is Error_Communication_AD, a message box request is sent
                    // and the remaining FCSs are skipped. The run still ends with Finish, because
                    // bCancelledFlag is not set.
                    this.NotifyUpdate(this, new ShownMessageBoxCommand());
                    break;
                }

            }
        }

        /// <summary>
        /// Turns a position in the list into a whole percentage. Each FCS takes an equal share of
        /// 100; Reading marks one fifth of the FCS's share, and Setting marks its end.
        /// </summary>
        private void NotifyProgress(List<string> fcsList, string currentFcs, ProgressStatus status) {

            double progress = 0;
            int fcsIndex = 0;
            switch (status) {
                case ProgressStatus.Inital:
                    progress = 0;
                    break;
                case ProgressStatus.End:
                    progress = 100;
                    break;
                case ProgressStatus.Reading:
                    // FindIndex uses the first matching name, so with duplicate names every
                    // duplicate reports the position of the first; a name not in the list gives
                    // -1.
                    fcsIndex = fcsList.FindIndex(t => t == currentFcs);
                    progress = fcsIndex * (100.0 / fcsList.Count) + (100.0 / fcsList.Count) * (1.0 / 5);
                    break;
                case ProgressStatus.Label:
                    fcsIndex = fcsList.FindIndex(t => t == currentFcs);
                    progress = (fcsIndex + 1) * (100.0 / fcsList.Count);
                    break;
                case ProgressStatus.Setting:
                    fcsIndex = fcsList.FindIndex(t => t == currentFcs);
                    progress = (fcsIndex + 1) * (100.0 / fcsList.Count);
                    break;
            }
            // The cast truncates: with 3 FCSs, Reading at index 0 is 33.33*0.2 = 6.67, which is
            // sent as 6.
            this.NotifyUpdate(this, new UpdateProgressCommand((int)progress));
        }

        /// <summary>
        /// An empty or null name gives false. If the comm-mode query fails, the result is also
        /// false. In normal mode with the current project, any named station counts as working;
        /// otherwise the station's BKTest check decides, and a failed check leaves false.
        /// </summary>
        private bool IsStationWorking(string stationName) {
            bool isWork = false;

            if (string.IsNullOrEmpty(stationName)) {
                return false;
            }
            int engMode = 0;

            if (CVhfNthmiWrapper.VhfQueryComModeFunc(ref engMode) == 0) {
                if (engMode == CVhfNthmiWrapper.NORMALCOMMODE && EnvironmentChecker.CheckCurrectProject(this.vpProject)) {
                    isWork = true;
                } else {
                    int isBKTest = 0;
                    if (CBKEEdaWrapper.BKEEdaCheckBKTestByStatinoName(this.vpProject, stationName, ref isBKTest) == 0) {
                        isWork = (isBKTest == Misc.TRUE);
                    }
                }
            }

            return isWork;
        }

        /// <summary>
        /// On success the result is the top path followed by \eng\BKProject; on failure
        /// projectTopPath is left unchanged.
        /// </summary>
        private bool GetVPProjectTopPath(ref string projectTopPath) {
            bool isSuccess = true;
            string topPath = string.Empty;

            isSuccess = Misc.GetCentumTopPath(this.vpProject, ref topPath);
            if (isSuccess) {
                projectTopPath = topPath + "\\eng\\BKProject";
            }

            return isSuccess;
        }

        /// <summary>
        /// The return value reflects only the access-right query. hasRight can be set to false by
        /// the FDA check while the return is still Successful, and either kind of denial writes its
        /// own message, record and engineering history entry.
        /// </summary>
        private uint CheckStationWritePermission(string fcsName, ref bool hasRight) {
            uint retVal = 0;

            retVal = ExecuteHandler.GetInstance().GetFcsAccessRight(fcsName, ref hasRight);
            if (retVal == ErrorCode.Successful) {

                // Check project user right
                if (!hasRight) {
                    OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.NoPermissionFcs, fcsName, this.user);
                    TaskRecordWriter.GetInstance().AppendRecord(RecordType.NoADWritePermission, "");

                    // Output Eng log
                    EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_ONLINE_START, "", fcsName, "Canceled. No write permission of AD access control");

                } else {// Check FDA
                    // The FDA check runs only when the AD right was granted; any nonzero result
                    // counts as a denial.
                    uint result = CBKEFdaWrapper.FDACheckAccessPermission(Misc.FDA_Centum_FunctionType, (ushort)Misc.FDA_TpTool_ProgramID, Misc.FDA_TpToolSetting_ActionID, Misc.Zero, this.vpProject, fcsName, string.Empty);
                    if (result != Misc.Zero) {
                        hasRight = false;
                        string engineerName = string.Empty;
                        // If the engineer name lookup fails, that is only logged, and the record
                        // and history entry below are still written.
                        if (CBKEFdaWrapper.GetEngineerName(Misc.FDA_Centum_FunctionType, out engineerName) == Misc.Zero)
                            OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.NoFDAPermisionFcs, fcsName, engineerName);
                        else
                            Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.FAILURE, Misc.NO_ERROR, this.GetType().FullName, "Getting FDA user name failed");

                        TaskRecordWriter.GetInstance().AppendRecord(RecordType.NoVPWritePermission, "");

                        // Output Eng log
                        EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_ONLINE_START, "", fcsName, "Canceled. No write permission of VP access control");
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// The task records are finalized with the cancel state before they are written to file.
        /// </summary>
        private void WriteLogToDetailLog(bool bCancelFlag) {

            // Output detail log
            TaskRecordWriter.GetInstance().Finalize(bCancelFlag);
            TaskRecordWriter.GetInstance().WriteToFile();

        }

        private void WriteFCSLogToFDALog(string stationName) {
            string logValue = TaskRecordWriter.GetInstance().GetFCSRecords();
            // A failure to put the log appends an error record and message and writes a history
            // entry, but does not change the FCS's result or stop the loop.
            uint result = CBKEFdaWrapper.PutFDALogAndFile(Misc.FDA_Centum_FunctionType, (ushort)Misc.FDA_TpTool_ProgramID, Misc.FDA_TpToolSetting_ActionID, DisplayMessage.FDA_TpTool_ProgramName, this.vpProject, this.reason, logValue,
                                        stationName, 2u, null);
            if (result != Misc.Zero) {
                TaskRecordWriter.GetInstance().AppendRecord(RecordType.OutputFDALogError, "");
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.FDAPutLogError, "");
                Logger.SetLog(Welbetor.IA.iPCS.Platform.Infra.Common.LogType.NORMAL, 0, this.GetType().FullName, "Fail to put log to FDA Audit Trail DB");

                // Output Eng log
                EngLogWriter.OutputEngHist(this.vpProject, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_ONLINE_START, "", stationName, string.Format("Fail to output FDA log for {0}", stationName));
            }
        }
        #endregion

        // Use to avoid literal lock
        class LockObject {
            /// <summary>
            /// Read and written only inside lock on this same instance, by Start, Stop and the
            /// worker loop.
            /// </summary>
            public bool StopRequested;
        }
    }
}
