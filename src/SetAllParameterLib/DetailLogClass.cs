/*
 * Collects the log of a parameter-setting run in memory and, once the run ends, writes it to a
 * timestamped file in a folder under the all-users profile, pruning older files so at most ten
 * remain. One shared TaskRecordWriter keeps two builders: a project log, and a log for the current
 * station that is cleared for each new station. The expected order is Initialize, then for each
 * station InitializeFCSRecords, AppendRecord calls and FinalizeFCSRecoreds, then Finalize, and
 * only after that WriteToFile. AppendRecord picks a format by record type, fills it in, updates
 * the success and error counters and routes the line to one or both builders.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;
using Welbetor.IA.iPCS.Platform.Infra.Common;


namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    #region History Log Type
    #region ENG LOG TYPE
    public enum ENGHistLogType
    {
        Process,
        Load
    }
    #endregion
    #region EngLogType
    /// <summary>
    /// ENG log type
    /// </summary>
    public enum EngLogType
    {
        Error = 0, //Error, failure
        Debug      //Debug, debugging
    }
    #endregion
    #endregion

    #region Record Type
    /// <summary>
    /// Selects the format used by AppendRecord and, in AppendRecodLineToRecordBuilder, which
    /// builders receive the line; members after ProjectFinish take 10 onward in declaration order.
    /// </summary>
    enum RecordType
    {
        None           = 0,
        ProjectBegin   = 1,
        StationBegin   = 2,
        SuccessfulRecord = 3,
        ErrorRecord    = 4,
        ErrorRecordOnDataType = 5,
        ErrorRecordOnData = 6,
        StationFinish  = 7,
        RecordsStatistics = 8,
        ProjectFinish  = 9,
        InitSettingError,
        NoADWritePermission,
        NoVPWritePermission,
        FCSNoWorking,

        ADServerCommunicationError,
        FCSCommunicationError,
        SetLabelFailed,
        ProjectStop,
        FCSRecordsStatistics,

        OutputFDALogError,
    }
    #endregion

    #region Task Record Writer
    /// <summary>
    /// Description: This class processs record writing.
    /// </summary>
    class TaskRecordWriter
    {
        #region Private Members
        /// <summary>
        /// Whole-run log that WriteToFile saves and GetRecords returns; Initialize replaces it with
        /// a fresh builder each time.
        /// </summary>
        private StringBuilder recordsBuilder;
        /// <summary>
        /// Log of the station in progress; InitializeFCSRecords empties it and GetFCSRecords reads
        /// it.
        /// </summary>
        private StringBuilder fcsRecordsBuilder;
        /// <summary>
        /// True from Initialize until Finalize; AppendRecord works only while it is true, and
        /// WriteToFile only while it is false.
        /// </summary>
        private bool inService;

        private string user = String.Empty;
        private string project = String.Empty;

        private string Log_File_Create_Format = "SetAllTP-{0}.log";
        private string Log_File_Search_Format = "SetAllTP-*.log";
        /// <summary>
        /// Fifteen characters: eight date digits, an underscore and six time digits, which is the
        /// shape DeleteRecordFiles checks with the pattern below. The fixed width also makes these
        /// names sort in time order as plain strings.
        /// </summary>
        private string Log_File_Time_Format = "yyyyMMdd_HHmmss";
        private string Log_File_PreFix = "SetAllTP-";
        private string Log_File_Extension = ".log";
        /// <summary>
        /// DeleteRecordFiles keeps one fewer than this many old files, so the file written next
        /// brings the total back to this count.
        /// </summary>
        private int Max_Log_File_Count = 10;
        private string Log_File_Time_Regular_Expression = @"^\d{8}" + "_" + @"\d{6}$";

        private string Log_Format_Start_Set_Project = "@{0},start,{1},{2}";
        private string Log_Format_Start_Set_FCS = "@{0},start,{1}";
        /// <summary>
        /// The succeed line takes five fields and the error lines take seven, in the order callers
        /// pass them to AppendRecord; the second error field is printed after a 0x prefix, or
        /// inside brackets for the data-type variant.
        /// </summary>
        private string Log_Format_Write_Item_Succeed = "SUCCEED,{0}{1},{2}.{3},{4}";
        private string Log_Format_Write_Item_Error = "ERROR:{0}(0x{1}),{2}{3},{4}.{5},{6}";
        private string Log_Format_Write_Item_Error_Data = "ERROR:{0}(0x{1}),{2}{3},{4}.{5},{6}";
        private string Log_Format_Write_Item_Error_DataType = "ERROR:{0}[{1}],{2}{3},{4}.{5},{6}";
        private string Log_Format_Finish_Set_FCS = "@{0},end,{1}";
        private string Log_Format_Write_Statistics = "@----- SUCCEED = {0} ERROR = {1} WARNING = {2} ----";
        private string Log_Format_Finish_Project = "@{0},end,{1},{2}";
        private string ErrorFormat = "***********************";
        /// <summary>
        /// These messages have no placeholders, so formatting them with a single empty field leaves
        /// the text unchanged.
        /// </summary>
        private string Log_Format_Initialization_Failed = "Set All is failed Communication failed with VLnet";
        private string Log_Format_No_AD_Write_Pemission = "Canceled No write permission of AD access control";
        private string Log_Format_No_VP_Write_Pemission = "Canceled No write permission of VP access control";
        private string Log_Format_FCS_No_Working = "Canceled Non-working state of FCS";

        private string Log_Format_Communication_AD_Failed = "Canceled Communication failed with AD Server";
        private string Log_Format_Communication_FCS_Failed = "Canceled Communication failed with FCS";
        private string Log_Format_Set_Label_Failed = "Fail to set label for FCS";
        private string Log_Format_Stop_Project = "@{0},stop,{1},{2}";

        private string Log_Format_Output_FDA_Log_Failed = "Fail to put log to FDA Audit Trail DB";

        /// <summary>
        /// Project totals, reset by Initialize and printed by Finalize.
        /// </summary>
        private uint successRecordsCount;
        private uint errorRecordsCount;
        private uint warningRecordsCount;
        /// <summary>
        /// Station totals, reset by InitializeFCSRecords and printed by FinalizeFCSRecoreds;
        /// Initialize does not reset them.
        /// </summary>
        private uint fcsSuccessRecordsCount;
        private uint fcsErrorRecordsCount;
        private uint fcsWarningRecordsCount;

        #endregion

        #region Sigletion
        private TaskRecordWriter()
        { }

        private static TaskRecordWriter instance = null;

        /// <summary>
        /// Creates the single shared instance on the first call; every caller gets the same writer,
        /// so builders and counters carry over until the next Initialize.
        /// </summary>
        public static TaskRecordWriter GetInstance()
        {
            if (instance == null)
            {
                instance = new TaskRecordWriter();
            }
            return instance;
        }
        #endregion

        #region External Interface
        /// <summary>
        /// Starts a new run with fresh builders, the stored user and project, zeroed project
        /// counters, and then the start line. inService must be set before that AppendRecord, which
        /// would otherwise return false and drop the line. Always returns true.
        /// </summary>
        public bool Initialize(string userName, string projectName)
        {
            recordsBuilder = new StringBuilder();
            fcsRecordsBuilder = new StringBuilder();
            inService = true;

            user = userName;
            project = projectName;
            successRecordsCount = 0;
            errorRecordsCount = 0;
            warningRecordsCount = 0;
            AppendRecord(RecordType.ProjectBegin, null);
            return true;
        }

        /// <summary>
        /// Appends the project statistics line, then a stop line when bCancelFlag is true or a
        /// finish line otherwise, and then leaves service. After that AppendRecord is refused and
        /// WriteToFile becomes possible. Always returns true.
        /// </summary>
        public bool Finalize(bool bCancelFlag)
        {
            AppendRecord(RecordType.RecordsStatistics, null);
            if (!bCancelFlag)
            {
                AppendRecord(RecordType.ProjectFinish, null);
            }
            else
            {
                AppendRecord(RecordType.ProjectStop, null);
            }


            inService = false;
            return true;
        }

        /// <summary>
        /// Returns false without adding a line when not in service, or when formatting throws.
        /// Callers must pass one field for StationBegin and StationFinish, five for
        /// SuccessfulRecord and seven for each error record type. These fields are indexed outside
        /// the try, so a shorter array throws to the caller. Other types ignore recordFields, which
        /// may then be null.
        /// </summary>
        public bool AppendRecord(RecordType type, params string[] recordFields)
        {
            if (!inService)
            {
                return false;
            }

            string format = string.Empty;
            string[] fields = null;

            switch (type)
            {
                case RecordType.ProjectBegin:
                    format = Log_Format_Start_Set_Project;
                    fields = new string[] { Misc.GetTimeWithZoneString(), user, project };
                    break;
                case RecordType.StationBegin:
                    format = Log_Format_Start_Set_FCS;
                    fields = new string[] { Misc.GetTimeWithZoneString(), recordFields[0] };
                    break;
                case RecordType.SuccessfulRecord:
                    format = Log_Format_Write_Item_Succeed;
                    fields = new string[] { recordFields[0], recordFields[1], recordFields[2], recordFields[3], recordFields[4] };
                    // Item outcomes count toward both the project totals and the current station
                    // totals.
                    successRecordsCount++;
                    fcsSuccessRecordsCount++;
                    break;
                case RecordType.ErrorRecord:
                    format = Log_Format_Write_Item_Error;
                    fields = new string[] { recordFields[0], recordFields[1], recordFields[2], recordFields[3], recordFields[4], recordFields[5], recordFields[6] };
                    errorRecordsCount++;
                    fcsErrorRecordsCount++;
                    break;
                case RecordType.ErrorRecordOnData:
                    format = Log_Format_Write_Item_Error_Data;
                    fields = new string[] { recordFields[0], recordFields[1], recordFields[2], recordFields[3], recordFields[4], recordFields[5], recordFields[6] };
                    errorRecordsCount++;
                    fcsErrorRecordsCount++;
                    break;
                case RecordType.ErrorRecordOnDataType:
                    format = Log_Format_Write_Item_Error_DataType;
                    fields = new string[] { recordFields[0], recordFields[1], recordFields[2], recordFields[3], recordFields[4], recordFields[5], recordFields[6] };
                    errorRecordsCount++;
                    fcsErrorRecordsCount++;
                    break;
                case RecordType.StationFinish:
                    format = Log_Format_Finish_Set_FCS;
                    fields = new string[] { Misc.GetTimeWithZoneString(), recordFields[0] };
                    break;
                case RecordType.RecordsStatistics:
                    format = Log_Format_Write_Statistics;
                    fields = new string[] { successRecordsCount.ToString(), errorRecordsCount.ToString(), warningRecordsCount.ToString() };
                    break;
                case RecordType.ProjectFinish:
                    format = Log_Format_Finish_Project;
                    fields = new string[] { Misc.GetTimeWithZoneString(), user, project };
                    break;

                case RecordType.InitSettingError:
                    format = Log_Format_Initialization_Failed;
                    fields = new string[] { "" };
                    // Setup and cancellation failures raise only the project error count, not the
                    // station one.
                    errorRecordsCount++;
                    break;

                case RecordType.NoADWritePermission:
                    format = Log_Format_No_AD_Write_Pemission;
                    fields = new string[] { "" };
                    errorRecordsCount++;
                    break;

                case RecordType.NoVPWritePermission:
                    format = Log_Format_No_VP_Write_Pemission;
                    fields = new string[] { "" };
                    errorRecordsCount++;
                    break;

                case RecordType.FCSNoWorking:
                    format = Log_Format_FCS_No_Working;
                    fields = new string[] { "" };
                    errorRecordsCount++;
                    break;

                case RecordType.ADServerCommunicationError:
                    format = Log_Format_Communication_AD_Failed;
                    fields = new string[] { "" };
                    errorRecordsCount++;
                    break;

                case RecordType.FCSCommunicationError:
                    format = Log_Format_Communication_FCS_Failed;
                    fields = new string[] { "" };
                    errorRecordsCount++;
                    break;

                case RecordType.SetLabelFailed:
                    format = Log_Format_Set_Label_Failed;
                    fields = new string[] { "" };
                    errorRecordsCount++;
                    break;

                case RecordType.ProjectStop:
                    format = Log_Format_Stop_Project;
                    fields = new string[] { Misc.GetTimeWithZoneString(), user, project };
                    break;

                case RecordType.FCSRecordsStatistics:
                    format = Log_Format_Write_Statistics;
                    fields = new string[] { fcsSuccessRecordsCount.ToString(), fcsErrorRecordsCount.ToString(), fcsWarningRecordsCount.ToString() };
                    break;

                // This failure is logged but counted in neither total.
                case RecordType.OutputFDALogError:
                    format = Log_Format_Output_FDA_Log_Failed;
                    fields = new string[] { "" };
                    break;

                default:
                    // Unlisted types such as None produce a line of asterisks; the empty field
                    // array works because that text has no placeholders.
                    format = ErrorFormat;
                    fields = new string[] { };
                    break;
            }
            string content = string.Empty;
            try
            {
                // A format that refers to more fields than were supplied throws FormatException
                // here; the exception is logged, the method returns false and no line is added.
                content = string.Format(format, fields);
            }
            catch (Exception e)
            {
                Logger.SetExceptionLog(LogType.ERROR, ErrorCode.Successful, GetType().FullName, e);
                return false;
            }

            AppendRecodLineToRecordBuilder(type, content);
            return true;
        }

        /// <summary>
        /// Refuses while in service, so it only works after Finalize. Returns false if no file path
        /// can be decided or if the write throws, logging the exception in the latter case. The
        /// whole project log is written in one call.
        /// </summary>
        public bool WriteToFile()
        {
            if (inService)
            {
                return false;
            }

            string filePath = DecideRecordPath();

            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            FileStream fs = null;
            // ASCIIEncoding.Default is the inherited Encoding.Default, so the bytes follow the
            // platform default encoding rather than ASCII.
            byte[] data = System.Text.ASCIIEncoding.Default.GetBytes(recordsBuilder.ToString());
            try
            {
                // DecideRecordPath only returns a path that does not exist yet, so OpenOrCreate
                // creates a new file here; FileShare.None keeps other handles out while it is
                // written.
                fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                fs.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                Logger.SetExceptionLog(LogType.ERROR, ErrorCode.Successful, GetType().FullName, e);
                return false;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return true;
        }

        public string GetRecords()
        {
            return recordsBuilder.ToString();
        }

        /// <summary>
        /// Must follow Initialize, which creates the builder being cleared. Resets the station
        /// builder and counters, then writes the station start line to both logs.
        /// </summary>
        public void InitializeFCSRecords(string fcsName)
        {
            fcsRecordsBuilder.Length = 0;
            fcsSuccessRecordsCount = 0;
            fcsErrorRecordsCount = 0;
            fcsWarningRecordsCount = 0;
            AppendRecord(RecordType.StationBegin, new string[] { fcsName });
        }

        /// <summary>
        /// The station statistics line goes to the station log only, while the end line goes to
        /// both logs.
        /// </summary>
        public void FinalizeFCSRecoreds(string fcsName)
        {
            AppendRecord(RecordType.FCSRecordsStatistics, null);
            AppendRecord(RecordType.StationFinish, new string[] { fcsName });
        }

        public string GetFCSRecords()
        {
            return fcsRecordsBuilder.ToString();
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Prunes old files first and returns an empty path if that fails. The name has one-second
        /// resolution, so if a file for the current second exists, the loop keeps rebuilding the
        /// name until the clock moves to a new second.
        /// </summary>
        private string DecideRecordPath()
        {
            uint result = DeleteRecordFiles();
            if (result != ErrorCode.Successful)
            {
                return string.Empty;
            }

            string filePath = string.Empty;
            string fileName;
            do
            {
                fileName = string.Format(Log_File_Create_Format, DateTime.Now.ToString(Log_File_Time_Format));
                filePath = Path.Combine(DecideRecordFolder(), fileName);
            }
            while (File.Exists(filePath));
            return filePath;
        }

        /// <summary>
        /// Returns the log folder under the directory named by the environment variable in
        /// Misc.ALL_USERS_PROFILE, creating it if needed. Returns an empty string when reading the
        /// variable is denied or when creating the folder fails with an access or IO error.
        /// </summary>
        private string DecideRecordFolder()
        {
            string profileFolderRoot = string.Empty;
            try
            {
                profileFolderRoot = Environment.GetEnvironmentVariable(Misc.ALL_USERS_PROFILE);
            }
            catch (SecurityException)
            {
                //permission error
                return string.Empty;
            }

            string profileFolder = Path.Combine(profileFolderRoot, Misc.DETAIL_LOG_FILE_FOLDER);

            if (!Directory.Exists(profileFolder))
            {
                try
                {
                    Directory.CreateDirectory(profileFolder);
                }
                catch (IOException)
                {
                    //The directory specified by path is a file.-or-The network name is not known.
                    return string.Empty;
                }
                catch (UnauthorizedAccessException)
                {
                    //permission error
                    return string.Empty;
                }
            }

            return profileFolder;
        }

        /// <summary>
        /// Lists log files in the folder and keeps those whose name holds a valid timestamp; when
        /// there are more than nine, it deletes all but the newest nine. A folder or listing
        /// failure returns an error code, but failed deletions are only logged and the result is
        /// still success.
        /// </summary>
        private uint DeleteRecordFiles()
        {
            List<string> fileNameList = new List<string>();
            string profileFolder = DecideRecordFolder();
            if (string.IsNullOrEmpty(profileFolder))
            {
                return ErrorCode.Error_Directory_And_File;
            }
            string[] filePaths = null;


            //The caller does not have the required permission.-or-The directory path cannot be retrieved
            uint result = ErrorCode.Successful;
            try
            {
                filePaths = Directory.GetFiles(profileFolder, Log_File_Search_Format, SearchOption.TopDirectoryOnly);
            }
            catch (UnauthorizedAccessException)
            {
                result = ErrorCode.Error_Security;
            }
            catch (PathTooLongException)
            {
                //The specified path, file name, or both exceed the system-defined maximum length.
                result = ErrorCode.Error_Directory_And_File;
            }

            if (result != ErrorCode.Successful)
            {
                return result;
            }

            foreach (string filePath in filePaths)
            {
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(filePath);
                // TrimStart removes any leading characters found in the prefix, not the prefix as
                // a whole; for well-formed names the time part starts with a digit, so only the
                // prefix is stripped.
                string fileTimePart = fileNameWithoutExt.TrimStart(Log_File_PreFix.ToCharArray());
                // Both the length and the digit pattern must match, so files that merely share the
                // prefix and extension are left alone.
                if (fileTimePart.Length == Log_File_Time_Format.Length
                    && Regex.IsMatch(fileTimePart, Log_File_Time_Regular_Expression))
                {
                    fileNameList.Add(fileNameWithoutExt);
                }
            }

            if (fileNameList.Count <= Max_Log_File_Count - 1)
            {
                return ErrorCode.Successful;
            }

            StringBuilder failedFiles = new StringBuilder();
            bool deleteFailed = false;
            fileNameList.Sort();
            // The list is sorted oldest first, so removing the last nine leaves only files to
            // delete. With 12 files, the range starts at 12 - 10 + 1 = 3 and spans 9, leaving the
            // 3 oldest; after the new file is written, 10 remain.
            fileNameList.RemoveRange(fileNameList.Count - Max_Log_File_Count + 1, Max_Log_File_Count - 1);
            foreach (string fileName in fileNameList)
            {
                string filePath = Path.Combine(profileFolder, fileName) + Log_File_Extension;
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    deleteFailed = true;
                    failedFiles.Append(" -");
                    failedFiles.Append(fileName);
                    failedFiles.Append(Log_File_Extension);
                }
            }
            // Deletion failures are logged but do not stop the new file from being written.
            if (deleteFailed)
            {
                Logger.SetLog(LogType.ERROR, ErrorCode.Successful, GetType().FullName, "Delete log file failed");
            }

            return ErrorCode.Successful;
        }

        /// <summary>
        /// The station statistics line goes only to the station log and project-level lines only to
        /// the project log. Every other line, including the station start and end lines, goes to
        /// both.
        /// </summary>
        private void AppendRecodLineToRecordBuilder(RecordType type, string recordLine)
        {
            if (type == RecordType.FCSRecordsStatistics)
            {
                fcsRecordsBuilder.AppendLine(recordLine);
                return;
            }

            switch (type)
            {
                case RecordType.ProjectBegin:
                case RecordType.InitSettingError:
                case RecordType.RecordsStatistics:
                case RecordType.OutputFDALogError:
                case RecordType.ProjectFinish:
                case RecordType.ProjectStop:
                    recordsBuilder.AppendLine(recordLine);
                    break;
                default:
                    recordsBuilder.AppendLine(recordLine);
                    fcsRecordsBuilder.AppendLine(recordLine);
                    break;
            }
        }
        #endregion
    }
    #endregion

}
