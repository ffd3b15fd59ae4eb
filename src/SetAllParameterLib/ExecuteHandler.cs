/*
 * Drives a bulk write of tuning parameters to the stations of a project. It connects to a server
 * and lists the stations the user may write to. For each station it reads the tuning parameters of
 * its master modules, turns them into DataItemInfo records and sends them in paced batches through
 * SetAllParameterWrapper. One shared instance carries the state between calls: browsers from
 * Connect, the station list stored by GetFcsList, the duplicate-tag map built by
 * InitializeTpItemReader, the handler given to BindNotifyEvent and a send period read from the
 * registry at construction. Results go to the output, task-record and engineering-history writers,
 * and progress goes to the bound handler as a whole-number percentage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using System.Threading;

using Microsoft.Win32;

using Welbetor.IA.iPCS.ChronusENG;
using Welbetor.IA.iPCS.ChronusENG.Services;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.AccessControl;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.Application;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.Relation;
using Welbetor.IA.iPCS.ChronusENG.Services.Browse.System;
using Welbetor.IA.iPCS.ChronusENG.Services.Engineered;
using Welbetor.IA.iPCS.ChronusENG.Services.Engineered.TuningParameter;
using Welbetor.IA.iPCS.ChronusENG.Services.Revision;
using Welbetor.IA.iPCS.ChronusENG.Services.Urp_;
using SetAllParameterWrapper = Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterResource;
using Welbetor.IA.iPCS.Platform.Infra.Common;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    /// <summary>
    /// Instances are created only through GetInstance, which hands out one shared object, so every
    /// caller sees the same connection, station list and duplicate-tag map held in these fields.
    /// </summary>
    public class ExecuteHandler
    {
        /// <summary>
        /// Created on the first GetInstance call and reused from then on; Connect replaces the
        /// browsers and accessors it holds, but the object itself is never rebuilt.
        /// </summary>
        private static ExecuteHandler instance;

        // Service handlers
        private ServerService serverService;
        /// <summary>
        /// Source of the access-control, relation and application browse services and of the
        /// project browser; it stays null until a Connect reaches the project-open step.
        /// </summary>
        private BrowserFactory browserFactory;
        /// <summary>
        /// Taken from the server service at Connect; GetStatusOfAPM asks it for file-generation
        /// properties, and its PropertyHandle is stored in propertyHandler.
        /// </summary>
        private RevisionServiceAccess revisionServiceAccessor;
        /// <summary>
        /// Browser for the project named vpProjectName; it supplies SysPjtID for the access-right
        /// and relation queries and the station group from which fcsGroupBrowser is built.
        /// </summary>
        private IVPProjectBrowser vpProjectBrowser;
        private PropertyHandler propertyHandler;
        /// <summary>
        /// Reset to null on each Connect that opens a project and then created on demand by
        /// InitializeFCSGroupBrowser, so it follows the most recently opened project.
        /// </summary>
        private IFCSGroupBrowser fcsGroupBrowser;

        // connection information
        private string chronusProjectName = string.Empty;
        /// <summary>
        /// Both names are stored before the server connection is tried and are passed by ref to the
        /// wrapper calls in WriteTpItems and GetDuplicateTagList.
        /// </summary>
        private string vpProjectName = string.Empty;
        /// <summary>
        /// Passed with the project and station names to the wrapper's SetDataItemList call for each
        /// batch.
        /// </summary>
        private string userName = string.Empty;

        // information list
        private Dictionary<string, List<string>> duplicateTagDictionary;
        /// <summary>
        /// Filled by GetFcsList; SetLabelToFCS looks up the station by name in this list, so it
        /// holds whatever the last successful station query returned.
        /// </summary>
        private IEnumerable<IStationInfo> fcsStationInfoList;
        /// <summary>
        /// Cleared by InitializeTpItemReader; WriteTpItems adds a station name once when at least
        /// one of its items was outside a batch that failed with a communication code.
        /// </summary>
        private List<string> settingCompletedFcsList;

        // sending period (milliseconds)
        private int sendPeriod;

        // handle of delegate function
        private bool eventHaveBinding = false;

        /// <summary>
        /// delegate for each workflow to notify parameter setting result
        /// </summary>
        private event DisplayUpdateEventHandler notifyUpdate = null;

        /// <summary>
        ///  Singleton pattern.
        /// </summary>
        /// <returns>ExecuteHandler instace.</returns>
        public static ExecuteHandler GetInstance()
        {
            // Creation is lazy, so the constructor and its registry read run only on the first
            // call.
            if (instance == null)
            {
                instance = new ExecuteHandler();
            }

            return instance;
        }

        //[ TAG:CPP2CS_CHANGE_ACCESS_MODIFIER_STANDARD1_11 ]
        // 2014-01-15 CPP2CS Change public to private: 'ExecuteHandler' class should have a 'private' constructor to ensure singleton pattern. 
        /// <summary>
        ///  Initializes a new instance of the ExecuteHandler class.
        /// </summary>
        private ExecuteHandler()
        {
            // In a fresh instance the field is still null here, so the service object is always
            // created; no connection is made until Connect.
            if (this.serverService == null)
            {
                serverService = new ServerService();
            }

            // The collections start empty rather than null so InitializeTpItemReader,
            // GetTargetParametersInAPM and WriteTpItems can use them before any data arrives.
            this.duplicateTagDictionary = new Dictionary<string, List<string>>();

            this.settingCompletedFcsList = new List<string>();

            // The period is read once here; because GetInstance never builds a second instance, a
            // registry change takes effect only in a new process.
            this.sendPeriod = this.GetSendPeriod();
        }

        /// <summary>
        ///  Gets Chronus project name.
        /// </summary>
        /// <returns>Chronus project name.</returns>
        public string ChronusProjectName
        {
            get
            {
                // Empty until a Connect gets through the project-open step; then it holds the name
                // returned by GetChronusProjectName, which is what every output and task record
                // carries as the project.
                return this.chronusProjectName;
            }
        }

        /// <summary>
        ///  Callback for connecting AD Server.
        /// </summary>
        /// <param name="chronusProject">A string value of Chronus project name.</param>
        /// <param name="vpProject">A string value of VP project name.</param>
        /// <param name="serverAddress">A string value of server address.</param>
        /// <param name="portNumber">A string value of port number.</param>
        /// <param name="user">A string value of user name.</param>
        /// <param name="workingFolder">A string value of Chronus work folder path.</param>
        /// <returns>True if call successfulr.</returns>
        public bool Connect(string chronusProject, string vpProject, string serverAddress, string portNumber, string user, string workingFolder)
        {
            // funcName is the class's full name and serves as the log source for every message in
            // this method.
            var funcName = this.GetType().FullName;

            // Each required argument is checked in turn and the first empty one ends the call with
            // false before any server work; portNumber is not checked here and goes to the server
            // service as given.
            if (string.IsNullOrEmpty(serverAddress))
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, funcName, "Server address is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(chronusProject))
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, funcName, "Chronus project name is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(vpProject))
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, funcName, "VP project name is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(user))
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, funcName, "User name is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(workingFolder))
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, funcName, "Working folder is null or empty");
                return false;
            }

            // These two are stored before the connection is tried, so they keep the new values
            // even when the connection later fails.
            this.vpProjectName = vpProject;

            this.userName = user;

            bool returnValue = true;
            // The steps form a chain: connect, fetch the project list, then open the named
            // project, each only if the step before returned true. A failure after the connect
            // step disconnects and logs; a false result from the connect step itself returns false
            // without either.
            try
            {
                // Access to AD Server
                returnValue = this.serverService.Connect(serverAddress, portNumber, workingFolder);

                if (returnValue)
                {
                    returnValue = this.serverService.GetProjectList();

                    if (returnValue)
                    {
                        returnValue = this.serverService.OpenProject(chronusProject);
                    }

                    if (returnValue)
                    {
                        // The name kept for records comes from the server's lookup of the
                        // requested project, not from the argument itself.
                        chronusProjectName = this.serverService.GetChronusProjectName(chronusProject);

                        // Every browser and accessor used later is taken from the opened project
                        // here; the FCS group browser is cleared so InitializeFCSGroupBrowser
                        // rebuilds it from the new project browser on its next use.
                        this.browserFactory = this.serverService.BrowserFactory;
                        this.revisionServiceAccessor = this.serverService.RevisionServiceAccessor;
                        this.propertyHandler = this.revisionServiceAccessor.PropertyHandle;
                        this.vpProjectBrowser = this.browserFactory.GetVPProjectBrowser(vpProjectName);
                        this.fcsGroupBrowser = null;
                    }
                    else
                    {
                        this.Disconnect();
                        //[ TAG:CPP2CS_CHANGE_LOGGER ]
                        Logger.SetLog(LogType.Error, 0, funcName, "Connecting AD Server failed");
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception from the server steps disconnects and reports false; the exception
                // is logged, not rethrown.
                this.Disconnect();
                returnValue = false;
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, funcName, err);
            }

            return returnValue;
        }

        /// <summary>
        /// Callback for cleaning up and ending AD Server.
        /// </summary>
        public void Disconnect()
        {
            // Disconnecting is skipped when there is no service or it reports it is not connected;
            // exceptions are logged and swallowed so Connect's failure paths can call this without
            // their own try block.
            if (this.serverService != null && this.serverService.IsConnected)
            {
                try
                {
                    this.serverService.Disconnect();
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
            }
        }

        /// <summary>
        /// Callback for getting Station list.
        /// </summary>
        /// <param name="FCSs">Out - Station list.</param>
        /// <returns>Callback execution result message.</returns>
        public uint GetFcsList(out List<FcsModel> FCSs)
        {
            // FCSs is a new list before any check, so callers get an empty list rather than null
            // when the station query fails or no browser exists.
            uint returnValue = ErrorCode.Successful;
            FCSs = new List<FcsModel>();
            // The group browser is built on demand; if no project browser exists yet, for example
            // before Connect, it stays null and the else branch reports Error_Unknown.
            this.InitializeFCSGroupBrowser();

            if (this.fcsGroupBrowser != null)
            {
                try
                {
                    // The raw station list is stored in the field, so SetLabelToFCS can later
                    // match station names against it.
                    this.fcsStationInfoList = this.fcsGroupBrowser.GetStations();
                }
                catch (CommunicationException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    // Both exception kinds map to Error_Communication_AD, and the station list
                    // field keeps whatever it held before the failed query.
                    returnValue = ErrorCode.Error_Communication_AD;
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
            }
            else
            {
                returnValue = ErrorCode.Error_Unknown;
            }

            // Only stations that pass CheckFCS and have a Name become models; each has its write
            // right looked up by name, and a failed lookup marks the station as without authority
            // instead of dropping it.
            if (returnValue == ErrorCode.Successful && this.fcsStationInfoList != null)
            {
                foreach (var stationInfo in this.fcsStationInfoList)
                {
                    if (this.CheckFCS(stationInfo))
                    {
                        FcsModel fcsModel = new FcsModel();
                        if (stationInfo.Name != null)
                        {
                            fcsModel.FcsName = stationInfo.Name.Name;

                            bool hasAuthority = false;
                            returnValue = this.GetFcsAccessRight(stationInfo.Name.Name, ref hasAuthority);
                            fcsModel.HasAuthority = (returnValue == ErrorCode.Successful) ? hasAuthority : false;

                            FCSs.Add(fcsModel);
                        }
                    }
                }

                // OrderBy on FcsName uses the default string comparer, which compares by the
                // current culture.
                this.SortFcsModelList(ref FCSs);
            }

            return returnValue;
        }

        /// <summary>
        /// Callback for getting the FCS access right.
        /// </summary>
        /// <param name="fcsName">A string value of FCS name.</param>
        /// <param name="hasAuthority">Out - Access result. true for success.</param>
        /// <returns>Callback execution result message.</returns>
        public uint GetFcsAccessRight(string fcsName, ref bool hasAuthority)
        {
            // hasAuthority is passed by ref and written only when both the project browser and the
            // access-control service exist; otherwise it keeps the caller's value and Successful
            // is returned.
            uint returnValue = ErrorCode.Successful;
            if (string.IsNullOrEmpty(fcsName))
            {
                return ErrorCode.Error_Parameter;
            }

            if (this.browserFactory != null)
            {
                try
                {
                    IAccessControlService accessControlService = this.browserFactory.GetAccessControlService();
                    if (this.vpProjectBrowser != null && accessControlService != null)
                    {
                        // The right is looked up for the project's SysPjtID and this station; a
                        // null security node counts as no authority, and only a write right grants
                        // it.
                        INodeSecurity nodeSecurity = accessControlService.GetAccessRight(this.vpProjectBrowser.SysPjtID, new StationName(fcsName));
                        hasAuthority = (nodeSecurity != null) && nodeSecurity.HasWriteRight;
                    }

                }
                catch (CommunicationException ex)
                {
                    returnValue = ErrorCode.Error_Communication_AD;
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Callback for reading parameter items.
        /// </summary>
        /// <param name="fcsList">A string collection of FCS name.</param>
        /// <param name="fcsName">A string value of FCS name.</param>
        /// <param name="dataItemSettingList">Out - A collection of DataItemInfo structure.</param>
        /// <returns>Callback execution result message and OutputList.</returns>
        public uint ReadTpItems(List<string> fcsList, string fcsName, out List<SetAllParameterWrapper.DataItemInfo> dataItemSettingList)
        {
            // Reads one station: it finds the master modules, gathers their tuning parameters,
            // filters them by usage and duplicate tags, and turns the rest into DataItemInfo
            // records grouped by tag, reporting reading progress along the way.
            uint returnValue = ErrorCode.Successful;

            dataItemSettingList = new List<SetAllParameterWrapper.DataItemInfo>();

            // The percentage converter is set up for this project and station before anything
            // else, even before the empty-name check; MakeDataItemInfoStruct later depends on it
            // through IsPercentage and Convert.
            PercentageConverter.GetInstance().Initialize(this.vpProjectName, fcsName);

            if (string.IsNullOrEmpty(fcsName))
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "FCS name is null or empty");
                return ErrorCode.Error_Parameter;
            }

            // Get Master APMs information of target FCS
            Dictionary<ApplicationModuleId, Collection<Urp>> masterAPMUrpSet = null;
            // Work-status modules are written to the output and left out; only master modules with
            // metadata come back, each keyed by module id and mapped to its alarm-attribute and
            // tuning-parameter Urps.
            returnValue = this.GetMasterAPMsinFCS(fcsName, out masterAPMUrpSet);
            if (returnValue != ErrorCode.Successful)
            {
                return returnValue;
            }

            // need to make the collection which include coupled Urps each other
            // Urp set of TuningParameter, type definition and so son. 
            dataItemSettingList = new List<SetAllParameterWrapper.DataItemInfo>();

            if (masterAPMUrpSet == null)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Fail to get Urp set of master APMs in {0}", fcsName));
                return ErrorCode.Error_Unknown;
            }

            bool hasDuplicateTag = false;
            // These accumulators span all modules of the station: targetParameterList gathers the
            // items to write and tagForRangeList the tags that need a range lookup.
            List<TuningParameterData> targetParameterList = new List<TuningParameterData>();
            List<string> tagForRangeList = new List<string>();
            int readAPMCount = 0;
            double readAPMPercentage = 0.0;

            // Copy tmpAPMUrpSet
            if (masterAPMUrpSet.Values == null || masterAPMUrpSet.Values.Count <= 0)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Information, 0, this.GetType().FullName, string.Format("Fail to get Urp set of master APMs in {0}", fcsName));
                // A station with no master modules is not an error: the method returns the current
                // success code with an empty list, and the log entry is only informational.
                return returnValue;
            }
            // Urps of every master module are pooled so one tuning-parameter container and stocker
            // cover the whole station; each module's own pair is later used to get its view of
            // that container.
            Collection<Urp> allAPMUrpSet = new Collection<Urp>();
            foreach (KeyValuePair<ApplicationModuleId, Collection<Urp>> item in masterAPMUrpSet)
            {
                foreach (Urp urp in item.Value)
                {
                    allAPMUrpSet.Add(urp);
                }
            }

            // Get all tuning parameter container of master APMs in this FCS 
            ITuningParameterContainer tuningParamContainer = this.GetTuningparameterContainer(allAPMUrpSet);
            if (tuningParamContainer == null)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Fail to get tuning parameter container of master APMs in {0}", fcsName));
                return ErrorCode.Error_Unknown;
            }

            // Gets all the parameters in each APM
            foreach (ApplicationModuleId key in masterAPMUrpSet.Keys)
            {
                // A module that fails to give its Urps, its path or its parameter collection is
                // logged and skipped, so one bad module does not stop the rest of the station.
                bool retValue = false;
                Collection<Urp> tmpAPMUrpSet = null;
                List<TuningParameterData> parameterList = null;

                retValue = masterAPMUrpSet.TryGetValue(key, out tmpAPMUrpSet);
                if (!retValue || tmpAPMUrpSet == null)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Fail to get urps of APM {0}", key));
                    continue;
                }

                string apmPath = string.Empty;
                // The module's full path is attached to every parameter it yields and ends up in
                // DataItemInfo.apmPath and in every record written for that item.
                returnValue = this.GetApplicationModulePath(key, out apmPath);
                if (returnValue != ErrorCode.Successful || apmPath == null)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Fail to get path of APM {0}", key));
                    continue;
                }

                // Each module's own Urp pair selects its view inside the shared container built
                // above.
                retValue = this.GetAllTuningParameterDataInAPM(tuningParamContainer, tmpAPMUrpSet, apmPath, out parameterList);
                if (!retValue || parameterList == null)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Fail to get tuning parameters of APM {0}", key));
                    continue;
                }

                // Modules with no usable parameters are skipped before the counter moves, so they
                // do not advance the reading progress.
                if (parameterList.Count == 0)
                {
                    continue;
                }

                // hasDuplicateTag, targetParameterList and tagForRangeList carry across modules;
                // the flag makes the duplicate-tag heading appear once per station even when
                // several modules hit duplicate tags.
                this.GetTargetParametersInAPM(parameterList, ref hasDuplicateTag, ref targetParameterList, ref tagForRangeList);

                // Update progress
                readAPMCount++;
                // The fraction divides by all master modules, skipped ones included: with 4
                // modules of which 1 is skipped, the reports are 0.25, 0.5 and 0.75, so the
                // reading share of this station does not reach its end.
                readAPMPercentage = readAPMCount / (double)masterAPMUrpSet.Keys.Count;
                this.UpdateProgress(fcsList, fcsName, ProgressStatus.Reading, readAPMPercentage);
            }

            // Range lookup and record building run only when some parameter survived filtering;
            // otherwise the out list stays empty.
            if (targetParameterList.Count > 0)
            {
                this.MakeSettingDataItemList(targetParameterList, tagForRangeList, ref dataItemSettingList);
            }

            return returnValue;
        }

        /// <summary>
        /// Callback for writing parameter items.
        /// </summary>
        /// <param name="fcsList">A string collection of FCS names.</param>
        /// <param name="fcsName">A string value of FCS name.</param>
        /// <param name="dataItemSettingList">Out - A collection of DataItemInfo structure.</param>
        /// <returns>Callback execution result message and OutputList.</returns>
        public bool WriteTpItems(List<string> fcsList, string fcsName, List<SetAllParameterWrapper.DataItemInfo> dataItemSettingList)
        {
            // Sends the records in batches of at most Misc.MAX_SEND_ITEM, one wrapper call per
            // batch, holding each batch to sendPeriod and reporting setting progress after it.
            // Per-item codes are copied back into dataItemSettingList, and the per-batch codes are
            // kept in settingResultList in batch order.
            bool returnValue = true;
            uint settingResult = 0;
            int startTime = 0;
            int totalErrorItemNum = 0;
            List<uint> settingResultList = new List<uint>();

            // times is the batch count rounded up: with MAX_SEND_ITEM at 10 and 25 items, (25 + 9)
            // / 10 = 3 batches of 10, 10 and 5. For an empty list it is zero and the loop never
            // runs.
            int times = (dataItemSettingList.Count + Misc.MAX_SEND_ITEM - 1) / Misc.MAX_SEND_ITEM;
            int transmitTimes = 0;
            double percentage = 0.0;

            int i = 0;
            while (i < dataItemSettingList.Count)
            {
                // Timing starts before the batch is cut from the list, so the copy, the wrapper
                // call and the copy-back all count toward the period.
                startTime = Environment.TickCount;
                // itemNum is what remains, capped at one batch; with 25 items and a batch size of
                // 10 the third pass starts at i = 20 and sends 5.
                int itemNum = dataItemSettingList.Count - i;
                if (itemNum > Misc.MAX_SEND_ITEM)
                {
                    itemNum = Misc.MAX_SEND_ITEM;
                }

                List<SetAllParameterWrapper.DataItemInfo> settingData = dataItemSettingList.GetRange(i, itemNum);
                // The batch list is passed by ref with its count; the wrapper returns one code for
                // the whole batch and leaves a code per item in each element's result field.
                settingResult = SetAllParameterWrapper.CBKEUtilDataItemSetWrapper.SetDataItemList(ref this.vpProjectName, ref this.userName, ref fcsName, ref settingData, (uint)itemNum);

                // The per-item codes are written back at offset i so the caller's full list lines
                // up position by position with settingData.
                for (int j = 0; j < settingData.Count; j++)
                {
                    SetAllParameterWrapper.DataItemInfo set = settingData[j];
                    dataItemSettingList[i + j].result = set.result;
                }

                // Only the four communication codes listed in GetSettingErrorType count every item
                // of the batch as lost; other failure codes leave the counter unchanged.
                if (this.GetSettingErrorType(settingResult) == SettingErrorType.CommunicationError)
                {
                    totalErrorItemNum += itemNum;
                }

                // Entry k holds the code for items k * MAX_SEND_ITEM onward, which
                // OutputSettingResultMessages relies on when it maps an item back to its batch.
                settingResultList.Add(settingResult);

                // With a period of 330 ms and a batch taking 100 ms, the thread sleeps the
                // remaining 230 ms; a batch that already took longer than the period gets no
                // sleep.
                int useTime = Environment.TickCount - startTime;
                if (useTime < this.sendPeriod)
                {
                    Thread.Sleep(this.sendPeriod - useTime);
                }

                // Update progress
                transmitTimes++;
                // The setting share rises by 1 / times per batch and reaches 1.0 after the last
                // one.
                percentage = (double)transmitTimes / times;
                this.UpdateProgress(fcsList, fcsName, ProgressStatus.Setting, percentage);
                // The index always advances by a full batch size; after the last, shorter batch it
                // passes the count and ends the loop.
                i += Misc.MAX_SEND_ITEM;
            }

            // When every item sat in a batch that failed with a communication code, the call
            // returns false and the station is neither marked complete nor handed to the save
            // tool; otherwise both happen even if some items failed.
            if (dataItemSettingList.Count > 0)
            {
                if (totalErrorItemNum == dataItemSettingList.Count)
                {
                    returnValue = false;
                }
                else
                {
                    if (!this.settingCompletedFcsList.Contains(fcsName))
                    {
                        this.settingCompletedFcsList.Add(fcsName);
                    }

                    // AppendFcsRecord is called on every write that gets this far, while the
                    // completed list above keeps each station name once.
                    LaunchTpSaveToolHandler.GetInstance().AppendFcsRecord(fcsName);
                }
            }

            // Result messages are written only when the call succeeds; an empty input list also
            // succeeds and writes a count of 0.
            if (returnValue)
            {
                this.OutputSettingResultMessages(fcsName, dataItemSettingList, settingResultList);
            }

            return returnValue;
        }

        /// <summary>
        /// Callback function before reading TP items.
        /// </summary>
        /// <param name="selectedFcsList">Selected FCS list.</param>
        /// <returns>Result of TP item retrieval.</returns>
        public bool InitializeTpItemReader(List<string> selectedFcsList)
        {
            // Resets per-run state before reading: the completed list is emptied and the
            // duplicate-tag map rebuilt for the selected stations. It returns true whether or not
            // the map could be built, and after a failed build the map is empty.
            bool returnValue = true;

            this.settingCompletedFcsList.Clear();

            this.GetDuplicateTagDictionary(selectedFcsList);

            return returnValue;
        }

        /// <summary>
        /// Callback to write label to FCS.
        /// </summary>
        /// <param name="fcsName">A string value of FCS name.</param>
        /// <returns>Execution result message.</returns>
        public uint SetLabelToFCS(string fcsName)
        {
            // An empty name is treated as nothing to record and reported as success.
            if (string.IsNullOrEmpty(fcsName))
            {
                return ErrorCode.Successful;
            }

            uint returnValue = 0;
            // The station is matched against the list stored by the last GetFcsList, so that call
            // must have run first; when no station matches, the method returns 0 without recording
            // anything.
            foreach (var stationInfo in this.fcsStationInfoList)
            {
                // The name comparison is exact and case-sensitive.
                if (fcsName.Equals(stationInfo.Name.Name))
                {
                    try
                    {
                        // Recording has two steps: the history entry is filled with the action id,
                        // program id, program name and station, then submitted with the project
                        // name. A non-zero code from the first step becomes Error_Unknown and from
                        // the second Error_Communication_AD.
                        SetAllParameterWrapper.CBKECHGHistLogWrapper histLog = new SetAllParameterWrapper.CBKECHGHistLogWrapper();
                        returnValue = histLog.SetData(Misc.FDA_TpToolSetting_ActionID, (ushort)Misc.FDA_TpTool_ProgramID, DisplayMessage.FDA_TpTool_ProgramName, fcsName);
                        if (returnValue != 0)
                        {
                            Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Failed to set label for {0}", fcsName));
                            returnValue = ErrorCode.Error_Unknown;
                        }
                        else
                        {
                            returnValue = SetAllParameterWrapper.CBKECHGHISTSVRAccessWrapper.RecordLog(Misc.FDA_Centum_FunctionType, this.vpProjectName, fcsName, 0, null, histLog);
                            if (returnValue != 0)
                            {
                                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Failed to set label for {0}", fcsName));
                                returnValue = ErrorCode.Error_Communication_AD;
                            }
                        }

                        // The loop stops at the first station with a matching name, whether
                        // recording worked or failed.
                        break;
                    }
                    catch (Exception ex)
                    {
                        // An exception in either step is logged, becomes Error_Communication_AD
                        // and ends the search.
                        Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                        returnValue = ErrorCode.Error_Communication_AD;
                        break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Callback for regisering update parameter notification.
        /// </summary>
        /// <param name="handler">A DisplayUpdateEventHandler pointer for notification.</param>
        /// <returns>True if the registeration is successful.</returns>
        public bool BindNotifyEvent(DisplayUpdateEventHandler handler)
        {
            // Only the first handler is accepted; every later call returns false and the first
            // handler stays bound.
            if (this.eventHaveBinding)
            {
                return false;
            }

            // The flag is set before the handler is added, and the method then returns true.
            this.eventHaveBinding = true;

            this.notifyUpdate += handler;

            return this.eventHaveBinding;
        }

        /// <summary>
        /// notify progress to Presenter.
        /// </summary>
        /// <param name="fcsList">FCS list.</param>
        /// <param name="currentFcs">current FCS.</param>
        /// <param name="status">status enum.</param>
        /// <param name="percent">0 <= percent <= 1.</param>
        private void UpdateProgress(List<string> fcsList, string currentFcs, ProgressStatus status, double percent)
        {
            // position of FCS list
            int current = fcsList.FindIndex((string x) => { return x == currentFcs; });

            // as equal step => (100/fcslist.Count) / (1+4) = (100/fcsList.Count)/5
            double tmpTotalEachFcs = 100.0 / fcsList.Count;

            // Only one of the two values is set per call, so their sum is the progress for the
            // given phase; any other status leaves both at zero and reports 0.
            double readProgress = 0;
            double writeProgress = 0;

            switch (status)
            {
                case ProgressStatus.Reading:
                    // Reading fills the first fifth of this station's slot: with 4 stations each
                    // slot is 25, so station index 1 at half read gives 25 + 0.5 * 25 / 5 = 27.5.
                    readProgress = current * tmpTotalEachFcs + percent * tmpTotalEachFcs / 5.0;
                    break;
                case ProgressStatus.Setting:
                    // Setting fills the other four fifths after the reading fifth: station index 1
                    // at half set gives 25 + (1 + 2) * 25 / 5 = 40, and the last of 4 stations
                    // fully set gives 75 + 5 * 25 / 5 = 100.
                    writeProgress = current * tmpTotalEachFcs + (1.0 + 4.0 * percent) * tmpTotalEachFcs / 5.0;
                    break;
            }

            // The sum is truncated, so 27.5 is reported as 27; notifyUpdate is invoked directly,
            // so BindNotifyEvent must have supplied a handler before reading or writing starts.
            this.notifyUpdate(this, new UpdateProgressCommand((int)(readProgress + writeProgress)));
        }

        /// <summary>
        /// Callback for outputing logs.
        /// </summary>
        /// <param name="fcsName">A string value of FCS name.</param>
        /// <param name="dataItemSettingList">A collection of DataItemInfo structure.</param>
        /// <param name="settingResultList">A collection of setting results.</param>
        private void OutputSettingResultMessages(string fcsName, List<SetAllParameterWrapper.DataItemInfo> dataItemSettingList, List<uint> settingResultList)
        {
            // Writes the item count to the output and the engineering history, then one entry per
            // item: a success record, or the error set built by OutputSettingErrorMessage.
            string[] logValue = null;

            OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.SetParameterCountDeclare, dataItemSettingList.Count.ToString());

            EngLogWriter.OutputEngHist(this.vpProjectName, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_DOWNLOAD, string.Empty, fcsName, string.Format("Total item data number is {0}, {1}", dataItemSettingList.Count.ToString(), this.vpProjectName));

            for (int i = 0; i < dataItemSettingList.Count; i++)
            {
                SetAllParameterWrapper.DataItemInfo dataItem = dataItemSettingList[i];

                // Success is judged per item from its own result field, whatever the code of its
                // batch was.
                if (dataItem.result == Misc.SUCCEED)
                {
                    string itemName = string.Empty;
                    this.GetDataItemName(dataItem, out itemName);

                    // The logged value is oriDataValue, the value as read, not the converted value
                    // sent for percentage items.
                    logValue = new string[5] { this.chronusProjectName, dataItem.apmPath, dataItem.tagName, itemName, dataItem.oriDataValue };
                    TaskRecordWriter.GetInstance().AppendRecord(RecordType.SuccessfulRecord, logValue);
                }
                else
                {
                    // Items map to batches by integer division, matching the batching in
                    // WriteTpItems: with a batch size of 10, item 23 belongs to batch 2 and is
                    // reported with settingResultList[2].
                    int resultNumber = i / Misc.MAX_SEND_ITEM;
                    uint result = settingResultList[resultNumber];
                    this.OutputSettingErrorMessage(dataItem, fcsName, result);
                }
            }
        }

        /// <summary>
        /// construct output message for error result.
        /// </summary>
        /// <param name="dataItem">data item setting.</param>
        /// <param name="fcsName">fcs name.</param>
        /// <param name="settingResult">wrapper setting result.</param>
        private void OutputSettingErrorMessage(SetAllParameterWrapper.DataItemInfo dataItem, string fcsName, uint settingResult)
        {
            // Builds one error entry in three forms, the GUI output message, the task record and
            // an engineering-history line, all sharing the project, path, tag, item name and
            // original value.
            string errorMessagePhrase = string.Empty;
            string[] replaceWord = null;
            OutputMessageType outputMessageType = OutputMessageType.None;
            RecordType recordType = RecordType.None;
            string historyMessage = string.Empty;
            string dataItemName = string.Empty;
            string detailMessagePhrase = string.Empty;
            string[] detailReplaceWord = null;

            // get English message
            this.GetDetailLogErrorMessage(dataItem.result, settingResult, out detailMessagePhrase);

            // get japanese message
            this.GetErrorMessage(dataItem.result, settingResult, out errorMessagePhrase);

            this.GetDataItemName(dataItem, out dataItemName);
            // A data-type error shows the item's data type in brackets; every other error shows
            // the item's result code in hexadecimal.
            if (dataItem.result == ErrorCode.BKEERR_DATAITEMSET_DATATYPEERROR)
            {
                replaceWord = new string[7] { errorMessagePhrase, dataItem.dataType.ToString(), this.chronusProjectName, dataItem.apmPath, dataItem.tagName, dataItemName, dataItem.oriDataValue };
                outputMessageType = OutputMessageType.SetItemErrorOnDataType;
                recordType = RecordType.ErrorRecordOnDataType;
                // The history line uses the GUI phrase from replaceWord; the task record gets the
                // detail-log phrase through detailReplaceWord.
                historyMessage = string.Format("Error:{0}[{1}], {2}{3}-{4}.{5}:{6}", replaceWord);
                detailReplaceWord = new string[7] { detailMessagePhrase, dataItem.dataType.ToString(), this.chronusProjectName, dataItem.apmPath, dataItem.tagName, dataItemName, dataItem.oriDataValue };
            }
            else
            {
                // Convert.ToString with base 16 gives lowercase digits without a prefix, so a
                // result of 255 prints as ff and the history line shows (0xff).
                replaceWord = new string[7] { errorMessagePhrase, Convert.ToString(dataItem.result, 16), this.chronusProjectName, dataItem.apmPath, dataItem.tagName, dataItemName, dataItem.oriDataValue };
                outputMessageType = OutputMessageType.SetItemError;
                recordType = RecordType.ErrorRecord;
                historyMessage = string.Format("Error:{0}(0x{1}),{2}{3}-{4}.{5}:{6}", replaceWord);
                detailReplaceWord = new string[7] { detailMessagePhrase, Convert.ToString(dataItem.result, 16), this.chronusProjectName, dataItem.apmPath, dataItem.tagName, dataItemName, dataItem.oriDataValue };
            }

            OutputMessageWriter.GetInstance().AppendOutputMessage(outputMessageType, replaceWord);

            TaskRecordWriter.GetInstance().AppendRecord(recordType, detailReplaceWord);

            EngLogWriter.OutputEngHist(this.vpProjectName, ENGHistLogType.Process, Misc.BKC_HIST_PHASE_DOWNLOAD, string.Empty, fcsName, historyMessage);
        }

        /// <summary>
        /// Gets error message that was GUI displayed
        /// </summary>
        /// <param name="dataItemResult">result of data Item</param>
        /// <param name="settingError">result of setting of wrapper</param>
        /// <param name="errorMessage">error mesagge</param>
        private void GetErrorMessage(uint dataItemResult, uint settingError, out string errorMessage)
        {
            // A batch-level communication error overrides the item's own code, so every item of
            // that batch gets the same message. Otherwise the item code is looked up, and unknown
            // codes fall back to the generic fail message; a lookup that misses leaves
            // errorMessage null, as TryGetValue does.
            errorMessage = string.Empty;
            if (settingError == ErrorCode.BKEERR_DATAITEMSET_COMERROR)
            {
                ErrorCode.ErrorMessageDictionary.TryGetValue(settingError, out errorMessage);
                return;
            }

            if (!ErrorCode.ErrorMessageDictionary.TryGetValue(dataItemResult, out errorMessage))
            {
                ErrorCode.ErrorMessageDictionary.TryGetValue(ErrorCode.BKEERR_DATAITEMSET_FAIL, out errorMessage);
            }
        }

        /// <summary>
        /// Gets error message that was displayed on Detail Log of History Message.
        /// </summary>
        /// <param name="dataItemResult">result of data Item</param>
        /// <param name="settingError">result of setting of wrapper</param>
        /// <param name="errorMessage">Error message that was displayed on Detail LOg</param>
        private void GetDetailLogErrorMessage(uint dataItemResult, uint settingError, out string errorMessage)
        {
            // Same selection rules as GetErrorMessage, but drawn from the detail-log dictionary so
            // the task record can carry different wording from the GUI message.
            errorMessage = string.Empty;
            if (settingError == ErrorCode.BKEERR_DATAITEMSET_COMERROR)
            {
                ErrorCode.DetailLogErrorMessageDictionary.TryGetValue(settingError, out errorMessage);
                return;
            }

            if (!ErrorCode.DetailLogErrorMessageDictionary.TryGetValue(dataItemResult, out errorMessage))
            {
                ErrorCode.DetailLogErrorMessageDictionary.TryGetValue(ErrorCode.BKEERR_DATAITEMSET_FAIL, out errorMessage);
            }
        }

        /// <summary>
        /// Construct data item name.
        /// </summary>
        /// <param name="dataItem">data item structure.</param>
        /// <param name="itemName">out data item name.</param>
        private void GetDataItemName(SetAllParameterWrapper.DataItemInfo dataItem, out string itemName)
        {
            // Rebuilds the display name from the split parts: array1 3 with array2 0 gives
            // NAME[3], 3 and 2 give NAME[3,2], and both 0 give NAME. Any other pair, such as
            // array1 0 with array2 above 0, leaves the name empty.
            itemName = string.Empty;
            if (dataItem.array1 > 0 && dataItem.array2 == 0)
            {
                itemName = dataItem.dataItemName + "[" + ((int)dataItem.array1).ToString() + "]";
            }
            else if (dataItem.array1 > 0 && dataItem.array2 > 0)
            {
                itemName = dataItem.dataItemName + "[" + ((int)dataItem.array1).ToString() + "," + ((int)dataItem.array2).ToString() + "]";
            }
            else if (dataItem.array1 == 0 && dataItem.array2 == 0)
            {
                itemName = dataItem.dataItemName;
            }
        }

        /// <summary>
        /// Get duplicate tag dictionary.
        /// </summary>
        /// <param name="selectedFcsList">Selected FCS list.</param>
        /// <returns>Result of construction.</returns>
        private bool GetDuplicateTagDictionary(List<string> selectedFcsList)
        {
            // Maps each duplicated tag to the stations that hold it. A tag enters the map only if
            // its first row names a selected station; once it is in, later rows add their stations
            // whether selected or not, each station at most once.
            bool returnValue = true;
            SetAllParameterWrapper.BKETagTblInfo[] duplicateTagList = null;

            this.duplicateTagDictionary.Clear();

            returnValue = this.GetDuplicateTagList(ref duplicateTagList);
            if (!returnValue)
            {
                return false;
            }

            // Example: rows (T1, S1 unselected) then (T1, S2 selected) skip the first and create
            // T1 → [S2]; rows (T2, S2 selected) then (T2, S9 unselected) give T2 → [S2, S9].
            // GetTargetParametersInAPM only tests whether a tag is a key.
            int length = duplicateTagList.Length;
            for (int i = 0; i < length; i++)
            {
                string tagName = duplicateTagList[i].tagName;
                if (!this.duplicateTagDictionary.Keys.Contains(tagName))
                {
                    if (selectedFcsList.Contains(duplicateTagList[i].statinName))
                    {
                        List<string> fcsList = new List<string>();
                        fcsList.Add(duplicateTagList[i].statinName);
                        this.duplicateTagDictionary.Add(tagName, fcsList);
                    }
                }
                else
                {
                    List<string> fcsList = null;
                    if (this.duplicateTagDictionary.TryGetValue(tagName, out fcsList))
                    {
                        if (!fcsList.Contains(duplicateTagList[i].statinName))
                        {
                            this.duplicateTagDictionary[tagName].Add(duplicateTagList[i].statinName);
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Initialize wrapper interface with DECARE core and Get duplicate tag list.
        /// </summary>
        /// <param name="duplicateTagList">Duplicate tag list.</param>
        /// <returns>Result of retrieving from DECARE core.</returns>
        private bool GetDuplicateTagList(ref SetAllParameterWrapper.BKETagTblInfo[] duplicateTagList)
        {
            // Finds the tag-reference database of the project, opens it and its tag table, and
            // reads the duplicated tags. Each failing step logs and returns false; the database is
            // closed when the table fails to open, and both are closed after the list call
            // whatever its result.
            bool returnValue = true;

            SetAllParameterWrapper.CBKEFilePathWrapper filePathWrapper = new SetAllParameterWrapper.CBKEFilePathWrapper();

            // The project name goes by ref because the wrapper signature takes it that way.
            if (filePathWrapper.InitProject(ref this.vpProjectName) != 0)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Fail to call BKEFilePath.InitProject()");
                return false;
            }

            string dbFilePath = string.Empty;
            if (filePathWrapper.GetSystemTagRefrencePath(ref dbFilePath) != 0)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Fail to call GetSystemTagRefrencePath()");
                return false;
            }

            SetAllParameterWrapper.CBKEEdaRefTagWrapper edaRefTag = new SetAllParameterWrapper.CBKEEdaRefTagWrapper();

            if (edaRefTag.DBOpen(dbFilePath, 0, 1) != 0)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Fail to call BKEEdaRefTag.DBOpen()");
                return false;
            }

            if (edaRefTag.TagTblOpen(1, 1) != 0)
            {
                edaRefTag.DBClose();
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Fail to call BKEEdaRefTag.TagTblOpen()");
                return false;
            }

            if (edaRefTag.TagTblDoubleList(ref duplicateTagList) != 0)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Fail to call TagTblDoubleList()");
                returnValue = false;
            }

            edaRefTag.TagTblClose();
            edaRefTag.DBClose();

            return returnValue;
        }

        /// <summary>
        /// Gets Master controller name
        /// </summary>
        /// <param name="fcsName">A string value of FCS name.</param>
        /// <param name="masterAPMUrpSet">Out - A collection of Urp instance to Revision Module Server</param>
        /// <returns>AD Error code </returns>
        private uint GetMasterAPMsinFCS(string fcsName, out Dictionary<ApplicationModuleId, Collection<Urp>> masterAPMUrpSet)
        {
            // Returns the master-module map from GetAPMsInFCS and, on the way, lists every
            // work-status module in the output between a title line and an end line; nothing is
            // written when there are none.
            uint returnValue = ErrorCode.Successful;
            List<string> workAPMNameList = null;
            returnValue = this.GetAPMsInFCS(fcsName, out workAPMNameList, out masterAPMUrpSet);
            if (returnValue != ErrorCode.Successful)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Fail to get APMs in {0}", fcsName));
                return returnValue;
            }

            if ((workAPMNameList != null) && (workAPMNameList.Count > 0))
            {
                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.WorkStatusAPMTitle, string.Empty);
                foreach (string workAPM in workAPMNameList)
                {
                    OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.WorkStatusAPM, this.chronusProjectName, workAPM);
                }

                OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.WorkStatusAPMEnd, string.Empty);
            }

            return returnValue;
        }

        /// <summary>
        /// Gets all APM module names and Urp instances which are connected AD Server
        /// </summary>
        /// <param name="stationName">station name</param>
        /// <param name="workAPMNameList">Master APM name list</param>
        /// <param name="masterAPMUrpSet">master APM name</param>
        /// <returns>AD Error code.</returns>
        private uint GetAPMsInFCS(string stationName, out List<string> workAPMNameList, out Dictionary<ApplicationModuleId, Collection<Urp>> masterAPMUrpSet)
        {
            // Both outputs are new and empty before any check, so callers get empty collections
            // rather than null on every return path.
            workAPMNameList = new List<string>();
            masterAPMUrpSet = new Dictionary<ApplicationModuleId, Collection<Urp>>();

            if (string.IsNullOrEmpty(stationName))
            {
                return ErrorCode.Error_Parameter;
            }

            IEnumerable<IFCSDrawingInfo> drawingInfoList = null;
            // A failure to get the drawings ends the call with that code; later failures for
            // single drawings or modules are logged and skipped, and the method still returns
            // Successful.
            uint returnValue = this.GetDrawingList(stationName, out drawingInfoList);
            if (returnValue != ErrorCode.Successful || drawingInfoList == null)
            {
                return returnValue;
            }

            IEnumerable<ApplicationModuleId> applicationModuleIdList = null;
            IDictionary<ApplicationModuleId, IApplicationModuleNode> applicationModuleNodeMap;
            foreach (IFCSDrawingInfo drawingInfo in drawingInfoList)
            {
                returnValue = this.GetBindingModule(stationName, drawingInfo, out applicationModuleIdList);
                if (returnValue != ErrorCode.Successful || applicationModuleIdList == null)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Error on getting Bingding Modules in {0}", drawingInfo.Name));
                    continue;
                }

                applicationModuleNodeMap = null;
                returnValue = this.GetApplicationModuleNodeList(applicationModuleIdList, out applicationModuleNodeMap);
                if (returnValue != ErrorCode.Successful || applicationModuleNodeMap == null)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Error on getting Application Node List in {0}", drawingInfo.Name));
                    continue;
                }
                
                // Each module node is sorted by status: work modules go to workAPMNameList if they
                // have metadata, master modules with metadata go into the map, and nodes lacking
                // any of the three Urps or the metadata are dropped.
                foreach (IApplicationModuleNode applicationModuleNodeInterface in applicationModuleNodeMap.Values)
                {
                    ApplicationModuleNode applicationModuleNode = (ApplicationModuleNode)applicationModuleNodeInterface;
                    IApplicationModuleUrpSet moduleUrpSet = applicationModuleNode.RelatedUrpSet;
                    if (moduleUrpSet != null)
                    {
                        Urp alarmAttributeUrp = null;
                        Urp controlLogicUrp = null;
                        Urp tuningParameterUrp = null;
                        try
                        {
                            // Reading the three Urp properties can throw; a throw drops only this
                            // module.
                            alarmAttributeUrp = moduleUrpSet.AlarmAttribute;
                            controlLogicUrp = moduleUrpSet.LogicTyp;
                            tuningParameterUrp = moduleUrpSet.TuningParameter;
                        }
                        catch (Exception ex)
                        {
                            Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                            continue;
                        }
                            
                        if (alarmAttributeUrp == null || controlLogicUrp == null || tuningParameterUrp == null)
                        {
                            //[ TAG:CPP2CS_CHANGE_LOGGER ]
                            Logger.SetLog(LogType.Error, 0, this.GetType().FullName, string.Format("Error on getting urp of {0}", applicationModuleNode.ModuleName));
                            continue;
                        }

                        // GetStatusOfAPM falls back to Work on any failure, so a module whose
                        // status can't be read is treated as work and its parameters are not
                        // written.
                        if (this.GetStatusOfAPM(alarmAttributeUrp, controlLogicUrp).Equals(FilePropertyHelper.Work))
                        {
                            if (applicationModuleNode.Meta != null)
                            {
                                workAPMNameList.Add(applicationModuleNode.ModuleName.FullName);
                            }

                            continue;
                        }

                        if (applicationModuleNode.Meta == null)
                        {
                            continue;
                        }

                        // Only the alarm-attribute and tuning-parameter Urps are kept for reading
                        // parameters; the control-logic Urp serves only the status check above.
                        Collection<Urp> tmpAPMUrpSet = new Collection<Urp>();
                        tmpAPMUrpSet.Add(alarmAttributeUrp);
                        tmpAPMUrpSet.Add(tuningParameterUrp);
                        masterAPMUrpSet.Add(applicationModuleNode.Meta.Id, tmpAPMUrpSet);
                    }
                }
            }

            return ErrorCode.Successful;
        }

        /// <summary>
        /// Gets Drawing List from AD Server form station name
        /// </summary>
        /// <param name="stationName">station name</param>
        /// <param name="drawingInfoList">drawing list.</param>
        /// <returns>AD Error code.</returns>
        private uint GetDrawingList(string stationName, out IEnumerable<IFCSDrawingInfo> drawingInfoList)
        {
            // Starts at Error_Unknown, which is returned when no FCS group browser can be built;
            // an exception from either browser call becomes Error_Communication_AD and leaves
            // drawingInfoList null.
            uint returnValue = ErrorCode.Error_Unknown;
            IFCSBrowser fcsBrowser = null;
            drawingInfoList = null;

            if (string.IsNullOrEmpty(stationName))
            {
                return ErrorCode.Error_Parameter;
            }

            this.InitializeFCSGroupBrowser();
            if (this.fcsGroupBrowser != null)
            {
                try
                {
                    fcsBrowser = this.fcsGroupBrowser.GetStationBrowser(new StationName(stationName));
                    drawingInfoList = fcsBrowser.GetDrawings();
                    returnValue = ErrorCode.Successful;
                }
                catch (CommunicationException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets module id list which is defined by the relation between drawing and module.
        /// </summary>
        /// <param name="stationName">station name</param>
        /// <param name="drawingInfo">drawing information</param>
        /// <param name="applicationModuleIdList">application module list</param>
        /// <returns>AD Error code</returns>
        private uint GetBindingModule(string stationName, IFCSDrawingInfo drawingInfo, out IEnumerable<ApplicationModuleId> applicationModuleIdList)
        {
            // Same result pattern as GetDrawingList: Error_Unknown without a relation browser,
            // Error_Communication_AD on any exception. The bound modules are looked up for the
            // project's SysPjtID, the station and the drawing name.
            uint returnValue = ErrorCode.Error_Unknown;
            IRelationBrowseService relationBrowseService = null;
            applicationModuleIdList = null;

            if (this.browserFactory != null)
            {
                relationBrowseService = this.browserFactory.GetRelationBrowser();
            }

            if (relationBrowseService != null)
            {
                try
                {
                    applicationModuleIdList = relationBrowseService.GetBoundModule(this.vpProjectBrowser.SysPjtID, new StationName(stationName), new DrawingModuleName(drawingInfo.Name));
                    returnValue = ErrorCode.Successful;
                }
                catch (CommunicationException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets application module node list which is defined by the application module id.
        /// </summary>
        /// <param name="applicationModeIdList">applicationModeIdList</param>
        /// <param name="applicationModuleNodeMap">applicationModuleNodeMap</param>
        /// <returns>AD Error code</returns>
        private uint GetApplicationModuleNodeList(IEnumerable<ApplicationModuleId> applicationModeIdList, out IDictionary<ApplicationModuleId, IApplicationModuleNode> applicationModuleNodeMap)
        {
            // Fetches all nodes for the given ids in one call, keyed by module id; result codes
            // follow the same pattern as GetBindingModule.
            uint returnValue = ErrorCode.Error_Unknown;
            IApplicationBrowseService applicationBrowseService = null;
            applicationModuleNodeMap = null;

            if (this.browserFactory != null)
            {
                applicationBrowseService = this.browserFactory.GetApplicationBrowser();
            }

            if (applicationBrowseService != null)
            {
                try
                {
                    applicationModuleNodeMap = applicationBrowseService.GetModuleNodes(applicationModeIdList);
                    returnValue = ErrorCode.Successful;
                }
                catch (CommunicationException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets WORK/MASTER flag
        /// </summary>
        /// <param name="alarmAttributeUrp">alarm attribute Urp</param>
        /// <param name="controlLogicUrp">control logic Urp</param>
        /// <returns>WORK or MASTER flag</returns>
        private string GetStatusOfAPM(Urp alarmAttributeUrp, Urp controlLogicUrp)
        {
            // Asks the revision service for the generation property of both Urps at once. The
            // module is Master only when both values equal FilePropertyHelper.Master; a thrown or
            // false call, a null result, or a missing or null value for either Urp all count as
            // Work.
            string returnValue = FilePropertyHelper.Work;
            string alarmAttributeUrpValue = string.Empty;
            string controlLogicUrpValue = string.Empty;
            IList<Urp> urpList = new List<Urp>();
            urpList.Add(alarmAttributeUrp);
            urpList.Add(controlLogicUrp);
            IDictionary<Urp, string> getPropertyResults = null;
            bool result = false;
            try
            {
                result = this.revisionServiceAccessor.GetFileGenerationProperty(urpList, out getPropertyResults);
            }
            catch (Exception ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
            }

            if (!result || getPropertyResults == null)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Error on getting the generation property");
                return FilePropertyHelper.Work;
            }

            if (!getPropertyResults.TryGetValue(alarmAttributeUrp, out alarmAttributeUrpValue) || alarmAttributeUrpValue == null)
            {
                alarmAttributeUrpValue = FilePropertyHelper.Work;
            }

            if (!getPropertyResults.TryGetValue(controlLogicUrp, out controlLogicUrpValue) || controlLogicUrpValue == null)
            {
                controlLogicUrpValue = FilePropertyHelper.Work;
            }

            if (alarmAttributeUrpValue.Equals(FilePropertyHelper.Master) && controlLogicUrpValue.Equals(FilePropertyHelper.Master))
            {
                returnValue = FilePropertyHelper.Master;
            }
            else
            {
                returnValue = FilePropertyHelper.Work;
            }

            return returnValue;
        }

        /// <summary>
        /// Initialize FCS Group browser.
        /// </summary>
        private void InitializeFCSGroupBrowser()
        {
            // Builds the group browser once per connection, only when a project browser exists; a
            // failure leaves it null, which GetFcsList and GetDrawingList treat as an unavailable
            // service.
            if ((null == this.fcsGroupBrowser) && (null != this.vpProjectBrowser))
            {
                try
                {
                    this.fcsGroupBrowser = this.vpProjectBrowser.GetStationGroup<IFCSGroupBrowser>();
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
            }
        }

        /// <summary>
        /// Get TuningParameter Collections
        /// </summary>
        /// <param name="tuningParameterContainer">TuningParameterContainer</param>
        /// <param name="tuningParameterUrpCollection">URP of TURNING TUNING.TP</param>
        /// <param name="apmPath">application paths</param>
        /// <param name="parameterList">parameter list</param>
        /// <returns><c>true</c>if success</returns>
        private bool GetAllTuningParameterDataInAPM(ITuningParameterContainer tuningParameterContainer, Collection<Urp> tuningParameterUrpCollection, string apmPath, out List<TuningParameterData> parameterList)
        {
            // Turns each row of the module's view into TuningParameterData; rows whose numeric
            // columns fail to parse are dropped without a message. It returns false only when the
            // view cannot be obtained.
            bool returnValue = true;
            parameterList = new List<TuningParameterData>();

            ITuningParameterCollection tuningParameterCollection = null;
            tuningParameterCollection = this.GetTuningParameterCollection(tuningParameterContainer, tuningParameterUrpCollection);

            if (tuningParameterCollection == null)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Fail to get Tuning Parameter Collection");
                return false;
            }

            foreach (TuningParameterRow tuningParamRow in tuningParameterCollection)
            {
                TuningParameterData tuningParameterData;
                returnValue = this.GetTuningParameterRowData(tuningParamRow, out tuningParameterData);
                if (returnValue)
                {
                    // A row is kept if its type is FCDBCHR, even with a blank value, or if its
                    // value is not blank after trimming.
                    if ((tuningParameterData.dataType == Misc.FCDBCHR) || (!string.IsNullOrEmpty(tuningParameterData.dataValue.Trim())))
                    {
                        // this parameter isn't exit in tuning parameter table. So need to change
                        if (tuningParameterData.dataType == Misc.FCDBOther)
                        {
                            // MODE and BSTS rows of type FCDBOther are retyped to FCDBCHR, with
                            // the names matched regardless of case.
                            if (tuningParameterData.dataItemName.Equals(Misc.ITEM_NAME_MODE, StringComparison.CurrentCultureIgnoreCase) ||
                                            tuningParameterData.dataItemName.Equals(Misc.ITEM_NAME_BSTS, StringComparison.CurrentCultureIgnoreCase))
                            {
                                tuningParameterData.dataType = Misc.FCDBCHR;
                            }
                        }

                        // this keeps application path for converting type 10 double to 4 byte floating
                        tuningParameterData.apmPath = apmPath;
                        parameterList.Add(tuningParameterData);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Get tuning parameter collection.
        /// </summary>
        /// <param name="tuningParameterContainer">tuning parameter contain.</param>
        /// <param name="tuningParameterUrpCollection">tuning urp collection.</param>
        /// <returns>tuning parameter collection.</returns>
        private ITuningParameterCollection GetTuningParameterCollection(ITuningParameterContainer tuningParameterContainer, Collection<Urp> tuningParameterUrpCollection)
        {
            ITuningParameterCollection tuningParameterCollection = null;
            try
            {
                // Exceptions are logged and turned into a null result, which the caller treats as
                // failure for this one module.
                tuningParameterCollection = tuningParameterContainer.GetTuningParameterViewCollection(tuningParameterUrpCollection);
            }
            catch (Exception ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
            }

            return tuningParameterCollection;
        }

        /// <summary>
        /// Gets TuningparameterContainer
        /// </summary>
        /// <param name="tuningPararameterUrpCollection">Urp collection of tuning Paraller</param>
        /// <returns>ITuningParameterContainer interface</returns>
        private ITuningParameterContainer GetTuningparameterContainer(Collection<Urp> tuningPararameterUrpCollection)
        {
            // Builds one container backed by a stocker for the pooled Urps of every master module
            // in the station; a missing service or any exception yields null, which ends
            // ReadTpItems with Error_Unknown.
            ITuningParameterContainer tuningParameterContainer = null;
            BulkServiceAccess bulkServiceAccessor = null;

            // Should check if it's connected to AD Server.
            if (this.serverService == null)
            {
                return null;
            }

            bulkServiceAccessor = this.serverService.BulkServiceAccessor;
            if (bulkServiceAccessor == null)
            {
                return null;
            }

            // Make TuningparameterContainer
            try
            {
                tuningParameterContainer = bulkServiceAccessor.BulkContainerFactory.CreateTuningParameterContainerInstance();
                ITuningParameterStocker tuningstocker = bulkServiceAccessor.GetTuningParameterStocker(tuningPararameterUrpCollection);
                tuningParameterContainer.SetEngineeredDataStocker(tuningstocker, true);
            }
            catch (Exception ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                tuningParameterContainer = null;
            }

            return tuningParameterContainer;
        }

        /// <summary>
        /// Get information of tuning parameter from a instance of ITuningParameterContainer interface by using TuningParameterRow interface.
        /// </summary>
        /// <param name="tuningParameterRow">a instance of TuningPrameterRow interface</param>
        /// <param name="parameter">tuning parameter</param>
        /// <returns>execution result</returns>
        private bool GetTuningParameterRowData(ITuningParameterRow tuningParameterRow, out TuningParameterData parameter)
        {
            // Fills fields by column name, so column order does not matter and other columns are
            // ignored; cells with a null value leave their field at its default.
            bool returnValue = true;
            parameter = new TuningParameterData();

            for (int i = 0; i < tuningParameterRow.GetColumnCount(); i++)
            {
                ICell cell = tuningParameterRow[i];

                if ((cell != null) && (cell.Value != null))
                {
                    switch (cell.ColumnName)
                    {
                        case "TAG_NAME":
                            parameter.tagName = cell.Value.ToString();
                            break;
                        case "DATA_ITEM":
                            parameter.dataItemName = cell.Value.ToString();
                            break;
                        case "MODEL":
                            parameter.instType = cell.Value.ToString();
                            break;
                        case "VALUE":
                            parameter.dataValue = cell.Value.ToString();
                            break;
                        case "DATA_TYPE":
                            // Numeric columns use TryParse and the first failure stops the scan:
                            // DATA_TYPE and DATA_SIZE must fit a byte, so a text of 300 fails, and
                            // USAGE must fit an int.
                            returnValue = byte.TryParse(cell.Value.ToString(), out parameter.dataType);
                            break;
                        case "DATA_SIZE":
                            returnValue = byte.TryParse(cell.Value.ToString(), out parameter.dataSize);
                            break;
                        case "USAGE":
                            returnValue = int.TryParse(cell.Value.ToString(), out parameter.usage);
                            break;
                        case "RANGE_TYPE":
                            parameter.rangeType = cell.Value.ToString();
                            break;
                        default:
                            break;
                    }

                    if (!returnValue)
                    {
                        break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Construct Data Item structure for wrapper setting.
        /// </summary>
        /// <param name="parameter">parameter data.</param>
        /// <param name="dataItemInfo">data item Structure of wrapper.</param>
        /// <returns>result of construction.</returns>
        private bool MakeDataItemInfoStruct(TuningParameterData parameter, out SetAllParameterWrapper.DataItemInfo dataItemInfo)
        {
            // Copies the parameter into the wrapper record, trims the tag and item names to their
            // length limits, splits any array subscript into array1 and array2, and converts
            // percentage values. oriDataValue keeps the value as read, while dataValue may be
            // replaced.
            dataItemInfo = new SetAllParameterWrapper.DataItemInfo();

            dataItemInfo.apmPath = parameter.apmPath;
            // Tags longer than Misc.LENGTH_TAG_NAME are cut to that length; shorter ones pass
            // unchanged.
            dataItemInfo.tagName = parameter.tagName.Length > Misc.LENGTH_TAG_NAME ? parameter.tagName.Substring(0, Misc.LENGTH_TAG_NAME) : parameter.tagName;
            dataItemInfo.dataValue = parameter.dataValue;
            dataItemInfo.dataType = parameter.dataType;
            dataItemInfo.dataSize = parameter.dataSize;
            dataItemInfo.dataFlag = Misc.TRUE;
            dataItemInfo.oriDataValue = parameter.dataValue;

            // if array exists
            if (Regex.IsMatch(parameter.dataItemName, Misc.PATTERN_OF_NAME_TWOARRAY, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(parameter.dataItemName, Misc.PATTERN_OF_NAME_ONEARRAY, RegexOptions.IgnoreCase))
            {
                // The item name is the text before the first '[' and array holds the rest from
                // that bracket on, so NAME[3,2] gives NAME and [3,2].
                string dataItem = parameter.dataItemName.Substring(0, parameter.dataItemName.IndexOf('['));
                dataItemInfo.dataItemName = dataItem.Length > Misc.LENGTH_ITEM_NAME ? dataItem.Substring(0, Misc.LENGTH_ITEM_NAME) : dataItem;
                string array = parameter.dataItemName.Substring(parameter.dataItemName.IndexOf('['));

                // The one-index pattern is tried first; the two-index pattern is used only when it
                // does not match.
                if (Regex.IsMatch(parameter.dataItemName, Misc.PATTERN_OF_NAME_ONEARRAY, RegexOptions.IgnoreCase))
                {
                    short arrNum = 0;
                    if (this.GetArrayNo(array, ref arrNum))
                    {
                        dataItemInfo.array1 = arrNum;
                        dataItemInfo.array2 = 0;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (Regex.IsMatch(parameter.dataItemName, Misc.PATTERN_OF_NAME_TWOARRAY, RegexOptions.IgnoreCase))
                {
                    // [3,2] is split at the comma into [3] and [2] so each half can go through
                    // GetArrayNo; either half failing rejects the whole record.
                    string array1 = array.Substring(0, array.IndexOf(",")) + "]";
                    string array2 = "[" + array.Substring(array.IndexOf(",") + 1);
                    short arrNum1 = 0;
                    short arrNum2 = 0;
                    if (this.GetArrayNo(array1, ref arrNum1) && this.GetArrayNo(array2, ref arrNum2))
                    {
                        dataItemInfo.array1 = arrNum1;
                        dataItemInfo.array2 = arrNum2;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Names without a subscript keep array1 and array2 at 0, which GetDataItemName
                // later prints as the bare name.
                dataItemInfo.dataItemName = parameter.dataItemName.Length > Misc.LENGTH_ITEM_NAME ? parameter.dataItemName.Substring(0, Misc.LENGTH_ITEM_NAME) : parameter.dataItemName;
                dataItemInfo.array1 = 0;
                dataItemInfo.array2 = 0;
            }

            // Percentage values are converted with the state set up by Initialize in ReadTpItems
            // and GetRanges in MakeSettingDataItemList; a failed conversion rejects the record, so
            // it is not sent.
            if (PercentageConverter.GetInstance().IsPercentage(parameter))
            {
                string convertData = string.Empty;
                if (PercentageConverter.GetInstance().Convert(parameter, out convertData))
                {
                    dataItemInfo.dataValue = convertData;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get Array number
        /// </summary>
        /// <param name="array">Array string.</param>
        /// <param name="arrNum">Array number.</param>
        /// <returns>Analized Array number.</returns>
        private bool GetArrayNo(string array, ref short arrNum)
        {
            // Accepts only text that starts with [ and ends with ], removes every bracket and
            // parses the rest as a short. [7] gives 7; [0], [-1], [x] and [70000] all fail, the
            // last by overflow, and each failure is logged.
            bool returnValue = true;
            string log = string.Empty;

            if (array.StartsWith("[") && array.EndsWith("]"))
            {
                array = array.Replace("[", string.Empty);
                array = array.Replace("]", string.Empty);
                try
                {
                    arrNum = short.Parse(array);
                }
                catch (FormatException)
                {
                    returnValue = false;
                    log = "Exception in GetArrayNo()";
                }
                catch (OverflowException)
                {
                    returnValue = false;
                    log = "Exception in GetArrayNo()";
                }
            }
            else
            {
                returnValue = false;
                log = "The format of array is error";
            }

            // This check runs only after a successful parse, so zero and negative indexes are
            // rejected apart from unreadable text.
            if (returnValue && arrNum <= 0)
            {
                returnValue = false;
                log = "The index should larger than 0";
            }

            if (!returnValue)
            {
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, log);
            }

            return returnValue;
        }

        /// <summary>
        /// Sort Setting Data Items by tag name.
        /// </summary>
        /// <param name="dataItemInfoList">Data Item Information.</param>
        private void SortDataItemListByTagName(ref List<SetAllParameterWrapper.DataItemInfo> dataItemInfoList)
        {
            // Regroups the list so records with the same tagName and apmPath sit together, in the
            // order each group first appears, with MODE records moved to the front of their group.
            // Records already placed, as judged by DataItemInfoComparer, are skipped when the
            // outer loop reaches them.
            List<SetAllParameterWrapper.DataItemInfo> tmpDataItemInfoList = new List<SetAllParameterWrapper.DataItemInfo>();
            tmpDataItemInfoList.AddRange(dataItemInfoList);
            dataItemInfoList.Clear();

            // The outer loop keeps first-appearance order of groups: records with tags A, B, A
            // come out as A, A, B. The nested loop makes the cost grow with the square of the list
            // length.
            for (int i = 0; i < tmpDataItemInfoList.Count; i++)
            {
                if (!dataItemInfoList.Contains(tmpDataItemInfoList[i], new DataItemInfoComparer()))
                {
                    string tagName = tmpDataItemInfoList[i].tagName;
                    string apmPath = tmpDataItemInfoList[i].apmPath;

                    List<SetAllParameterWrapper.DataItemInfo> dataItemList = new List<SetAllParameterWrapper.DataItemInfo>();
                    dataItemList.Add(tmpDataItemInfoList[i]);
                    for (int j = i + 1; j < tmpDataItemInfoList.Count; j++)
                    {
                        if (tagName.Equals(tmpDataItemInfoList[j].tagName) && apmPath.Equals(tmpDataItemInfoList[j].apmPath))
                        {
                            // Later MODE records are inserted at position 0, so with several the
                            // last one found comes first; the match against ITEM_NAME_MODE here is
                            // exact, including case.
                            if (tmpDataItemInfoList[j].dataItemName.Equals(Misc.ITEM_NAME_MODE))
                            {
                                dataItemList.Insert(0, tmpDataItemInfoList[j]); // load MODE data item first
                            }
                            else
                            {
                                dataItemList.Add(tmpDataItemInfoList[j]);
                            }
                        }
                    }

                    dataItemInfoList.AddRange(dataItemList);
                }
            }
        }

        /// <summary>
        /// Get Application Module Path
        /// </summary>
        /// <param name="applicationModuleId">applicationModeIdList</param>
        /// <param name="path">path</param>
        /// <returns>AD Error code</returns>
        private uint GetApplicationModulePath(ApplicationModuleId applicationModuleId, out string path)
        {
            // The path is the module's full name; codes follow the same pattern as the other
            // browse helpers, and path stays empty on any failure.
            uint returnValue = ErrorCode.Error_Unknown;
            path = string.Empty;

            IApplicationBrowseService applicationBrowseService = null;

            IApplicationModuleNode applicationModuleNode = null;

            if (this.browserFactory != null)
            {
                applicationBrowseService = this.browserFactory.GetApplicationBrowser();
            }

            if (applicationBrowseService != null)
            {
                try
                {
                    applicationModuleNode = applicationBrowseService.GetModuleNode(applicationModuleId);
                    path = applicationModuleNode.ModuleName.FullName;
                    returnValue = ErrorCode.Successful;
                }
                catch (CommunicationException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                    returnValue = ErrorCode.Error_Communication_AD;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Get setting target parameter list filtered by parameter usage attr.
        /// </summary>
        /// <param name="parameterList">parameter in certain APM.</param>
        /// <param name="hasDuplicateTag">flag that has duplicate tag.</param>
        /// <param name="targetParameterList">out target parameter list.</param>
        /// <param name="tagList">out tag list that contain percentage data-item.</param>
        private void GetTargetParametersInAPM(List<TuningParameterData> parameterList, ref bool hasDuplicateTag, ref List<TuningParameterData> targetParameterList, ref List<string> tagList)
        {
            // Keeps parameters whose usage is one of the three listed kinds. Those whose tag is a
            // key of the duplicate-tag map are reported to the output and left out; the rest
            // become targets, and tags of percentage items are collected once each for the later
            // range lookup.
            foreach (var parameter in parameterList)
            {
                if (parameter.usage == Misc.USAGE_TP_INIT || parameter.usage == Misc.USAGE_TP_FIXED || parameter.usage == Misc.USAGE_ALARM_SETPOINT)
                {
                    if (this.duplicateTagDictionary.Keys.Contains(parameter.tagName))
                    {
                        if (!hasDuplicateTag)
                        {
                            hasDuplicateTag = true;
                            OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.DuplicateTagTitle, string.Empty);
                        }

                        OutputMessageWriter.GetInstance().AppendOutputMessage(OutputMessageType.DuplicateTag, this.chronusProjectName, parameter.apmPath, parameter.tagName, parameter.dataItemName);
                    }
                    else
                    {
                        targetParameterList.Add(parameter);
                        if (PercentageConverter.GetInstance().IsPercentage(parameter) && !tagList.Contains(parameter.tagName))
                        {
                            tagList.Add(parameter.tagName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get registry value of setting speed.
        /// </summary>
        /// <returns>setting period (milliseconds).</returns>
        private int GetSendPeriod()
        {
            // Derives the batch period from a rate value stored under the local machine registry
            // key, creating the subkey and writing SET_SPEED_MAX when they are missing. Each
            // failure is logged and leaves the default period.
            int period = 330;    // default value
            RegistryKey key = null;
            RegistryKey subKey = null;
            object tmpObject = null;

            key = this.OpenRegistSubKey(Registry.LocalMachine, Misc.REGISTRY_ENG_KEY_PATH, true);
            if (key == null)
            {
                return period;
            }

            subKey = this.OpenRegistSubKey(key, Misc.CHX_TP_PATH_KEY, true);
            if (subKey == null)
            {
                try
                {
                    // A missing subkey is created; a creation failure is logged and leads to the
                    // default period below.
                    subKey = key.CreateSubKey(Misc.CHX_TP_PATH_KEY);
                }
                catch (System.Security.SecurityException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
                catch (IOException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
                catch (Exception ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
            }

            // Without the subkey the parent key is closed and the default period returned.
            if (subKey == null)
            {
                key.Close();
                return period;
            }

            try
            {
                // A read failure is logged and treated like a missing value, so SET_SPEED_MAX is
                // then written.
                tmpObject = subKey.GetValue(Misc.SET_SPEED_PATH_KEY);
            }
            catch (System.Security.SecurityException ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
            }
            catch (IOException ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
            }
            catch (Exception ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
            }

            // A missing value is written as SET_SPEED_MAX, but the period for this run stays at
            // the default; the stored rate takes effect only when the value is read again.
            if (tmpObject == null)
            {
                try
                {
                    subKey.SetValue(Misc.SET_SPEED_PATH_KEY, Misc.SET_SPEED_MAX, RegistryValueKind.DWord);
                }
                catch (System.Security.SecurityException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
                catch (IOException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
            }
            else
            {
                // Text that is not a whole number in int range leaves sendAmount at SET_SPEED_MAX,
                // which then sets the period, not the default.
                int sendAmount = Misc.SET_SPEED_MAX;
                try
                {
                    sendAmount = int.Parse(tmpObject.ToString());
                }
                catch (OverflowException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }
                catch (FormatException ex)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
                }

                // A rate from 1 to SET_SPEED_MAX items per second gives period = 1000 *
                // MAX_SEND_ITEM / rate with integer division: with MAX_SEND_ITEM at 10 and a rate
                // of 30, 10000 / 30 = 333 ms. A rate outside that range keeps the default.
                if (sendAmount > 0 && sendAmount <= Misc.SET_SPEED_MAX)
                {
                    period = (1000 * Misc.MAX_SEND_ITEM) / sendAmount;
                }
            }

            // Both keys are closed on this path; the early return above closes the parent key it
            // had opened.
            subKey.Close();
            key.Close();

            return period;
        }

        /// <summary>
        /// Open sub key of registry
        /// </summary>
        /// <param name="registKey">registry key.</param>
        /// <param name="keyPath">subkey path.</param>
        /// <param name="writeable">writable or not.</param>
        /// <returns>instance of RegistryKey.</returns>
        private RegistryKey OpenRegistSubKey(RegistryKey registKey, string keyPath, bool writeable)
        {
            // Returns null when the key is absent or opening it throws; exceptions are logged, so
            // callers need only check for null.
            RegistryKey subKey = null;
            try
            {
                subKey = registKey.OpenSubKey(keyPath, true);
            }
            catch (System.Security.SecurityException ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
            }
            catch (Exception ex)
            {
                //[ TAG:CPP2CS_CHANGE_LOGGER ]
                Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, ex);
            }
            return subKey;
        }

        /// <summary>
        /// Analize the setting result from wrapper.
        /// </summary>
        /// <param name="errorResult">setting result from wrapper.</param>
        /// <returns>result type.</returns>
        private SettingErrorType GetSettingErrorType(uint errorResult)
        {
            // Sorts a batch code into three kinds: SUCCEED, one of the four listed communication
            // codes, or any other code as a setting failure; WriteTpItems counts only the second
            // kind as lost items.
            if (errorResult == Misc.SUCCEED)
            {
                return SettingErrorType.Succeed;
            }
            else if (
                errorResult == ErrorCode.BKEERR_DATAITEMSET_FCS_DOWN ||
                errorResult == ErrorCode.BKEERR_DATAITEMSET_BUS_DOWN ||
                errorResult == ErrorCode.BKEERR_DATAITEMSET_COMERROR ||
                errorResult == ErrorCode.BKEERR_DATAITEMSET_INITERROR)
            {
                return SettingErrorType.CommunicationError;
            }
            else
            {
                return SettingErrorType.SettingFail;
            }
        }

        /// <summary>
        /// Check whether stationInfo is valid.
        /// </summary>
        /// <param name="stationInfo">Station information.</param>
        /// <returns>Check result.</returns>
        private bool CheckFCS(IStationInfo stationInfo)
        {
            // A station passes when IsExistedStation accepts it and its StationTypeInVP is a
            // supported type; the second test runs only if the first passes.
            bool returnValue = true;

            returnValue = this.IsExistedStation(stationInfo);

            if (returnValue)
            {
                returnValue = this.IsSupportedStationType(stationInfo.StationTypeInVP);
            }

            return returnValue;
        }

        /// <summary>
        /// Judge whether stationType is supported by editor.
        /// </summary>
        /// <param name="stationType">Station type of VP.</param>
        /// <returns>Result of judgement.</returns>
        private bool IsSupportedStationType(string stationType)
        {
            // Exact, case-sensitive match against the eight listed types; anything else, null
            // included, is unsupported.
            bool returnValue = false;

            switch (stationType)
            {
                case "AFV30D":
                case "AFV30S":
                case "AFV40D":
                case "AFV40S":
                case "A2FV50D":
                case "A2FV50S":
                case "A2FV70D":
                case "A2FV70S":
                    returnValue = true;
                    break;
                default:
                    returnValue = false;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Judge whether the station existed.
        /// </summary>
        /// <param name="stationInfo">Station information.</param>
        /// <returns>Result of judgement.</returns>
        private bool IsExistedStation(IStationInfo stationInfo)
        {
            // Requires both type strings to be non-empty and equal by ordinal comparison, and
            // SupportedEditor to be None; any other combination rejects the station.
            bool returnValue = false;

            // only typeName is not null or empty, it's true.
            if (!string.IsNullOrEmpty(stationInfo.StationType) &&
                false == string.IsNullOrEmpty(stationInfo.StationTypeInVP) &&
                 stationInfo.StationType.Equals(stationInfo.StationTypeInVP) &&
                 Welbetor.IA.iPCS.ChronusENG.Services.Browse.System.Enums.StationSupportedEditors.None == stationInfo.SupportedEditor)
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Sort fcs list.
        /// </summary>
        /// <param name="fcsList">model list.</param>
        private void SortFcsModelList(ref List<FcsModel> fcsList)
        {
            // The sorted copy is written back into the same list object, so the list the caller
            // holds ends up in sorted order.
            if (fcsList != null)
            {
                List<FcsModel> tempFcsList = fcsList.OrderBy(s => s.FcsName).ToList();
                fcsList.Clear();
                fcsList.AddRange(tempFcsList);
            }
        }

        /// <summary>
        /// Make setting data item list from target parameter list.
        /// </summary>
        /// <param name="targetParameterList">target parameter list.</param>
        /// <param name="tagForRangeList">tag list for getting percentage data item constant parameter.</param>
        /// <param name="dataItemSettingList">out data item setting list.</param>
        private void MakeSettingDataItemList(List<TuningParameterData> targetParameterList, List<string> tagForRangeList, ref List<SetAllParameterWrapper.DataItemInfo> dataItemSettingList)
        {
            // Ranges are fetched once for all percentage tags before any record is built, since
            // MakeDataItemInfoStruct converts values with them; a failed lookup is logged with its
            // code and building continues.
            if (tagForRangeList.Count > 0)
            {
                uint result = PercentageConverter.GetInstance().GetRanges(tagForRangeList);
                if (result != 0)
                {
                    //[ TAG:CPP2CS_CHANGE_LOGGER ]
                    Logger.SetLog(LogType.Error, result, this.GetType().FullName, "Fail to get range");
                }
            }

            SetAllParameterWrapper.DataItemInfo dataItemInfo = null;
            foreach (TuningParameterData parameter in targetParameterList)
            {
                dataItemInfo = null;
                // Records that fail to build, for example through a bad array index or a failed
                // conversion, are left out without a message of their own.
                if (this.MakeDataItemInfoStruct(parameter, out dataItemInfo))
                {
                    dataItemSettingList.Add(dataItemInfo);
                }
            }

            // Sorting runs last, so the list returned to the caller has each tag and path
            // contiguous with MODE records first.
            this.SortDataItemListByTagName(ref dataItemSettingList);
        }
    }
}
