using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper;
using Welbetor.IA.iPCS.Platform.Infra.Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    /// <summary>
    /// Constant value.
    /// </summary>
    public class Misc
    {
        #region Const Variables

        /// <summary>
        /// Temporary directory path. Use for creating temporary file.
        /// </summary>
        public static readonly string RootPath = @"C:\Users\{0}\AppData\Local\Temp\chronus";

        /// <summary>
        ///Common registry key path. Used for getting Centum installation path.
        /// </summary>
        public static readonly string REGISTRY_COMMON_KEY_PATH = @"SOFTWARE\\WELBETOR\\CS3K\\COMMON";

        /// <summary>
        /// Centum installation path. Used for getting Centum installation path.
        /// </summary>
        public static readonly string PROJECT_TOP_PATH_KEY = @"TOP";

        /// <summary>
        /// Eng registry key path. Used to get specific centum top path.
        /// </summary>
        public static readonly string REGISTRY_ENG_KEY_PATH = @"SOFTWARE\WELBETOR\CS3K\ENG";

        /// <summary>
        /// Fixed value. Used to get specific centum top path
        /// </summary>
        public static readonly string PROJECT_LIST_PATH_KEY = @"Project List";

        /// <summary>
        /// Explains the registry key.
        /// </summary>
        public static readonly string CHX_TP_PATH_KEY = @"CHX_TP";

        /// <summary>
        /// Explains the registry key.
        /// </summary>
        public static readonly string SET_SPEED_PATH_KEY = @"DataItemSet";

        /// <summary>
        /// Explains speed of set item count.
        /// </summary>
        public static readonly int SET_SPEED_MAX = 100;

        /// <summary>
        /// Explains the folder of working directory.
        /// </summary>
        public static readonly string WorkingFolder = "Working";

        /// <summary>
        /// Tuning Parameter tag definition
        /// </summary>
        public static readonly string ITEM_NAME_PV = "PV";
        public static readonly string ITEM_NAME_MV = "MV";
        public static readonly string ITEM_NAME_MODE = "MODE";
        public static readonly string ITEM_NAME_AOFS = "AOFS";
        public static readonly string ITEM_NAME_BSTS = "BSTS";
        public static readonly string ITEM_STATUS_PV = "&PV";
        public static readonly string ITEM_STATUS_CPV = "&CPV";

        /// <summary>
        /// explains APM master
        /// </summary>
        public static readonly string APM_STATUS_MASTER = "Master";

        /// <summary>
        /// explains APM work
        /// </summary>
        public static readonly string APM_STATUS_WORK = "Work";

        /// <summary>
        /// folder name
        /// </summary>
        public static readonly string CENTUM_PROGRAM = "program";

        /// <summary>
        /// file name
        /// </summary>
        public static readonly string TP_SAVE_TOOL_NAME = "BKEToolCntTPSave.exe";

        /// <summary>
        /// exe arguments.
        /// </summary>
        public static readonly string TP_SAVE_TOOL_ARGUMENTS_FORMAT = "-j {0} -s";

        /// <summary>
        /// define const values
        /// </summary>
        public static readonly UInt16 BKE_PRGID_LIB_PARAMETERALLSET = 0x3303;

        public static readonly uint BKC_SYS_TYPE_ENG = 0x02;
        public static readonly string BKC_HIST_PHASE_START = "start";
        public static readonly string BKC_HIST_PHASE_END = "end";
        public static readonly string BKC_HIST_PHASE_DOWNLOAD = "download";
        public static readonly string BKC_HIST_PHASE_ONLINE_START = "online start";
        public static readonly string BKC_HIST_PHASE_STOP = "stop";
        public static readonly string BKC_HIST_LOAD_TYPE_ONLINE = "online";
        public static readonly string BKC_HIST_LOAD_TYPE_DOWNLOAD = "download";

        // CoreInterface define
        public static readonly string PROCESS_CAMS_ALARM_BUILDER = "Welbetor.IA.iPCS.CENTUMVP.ENG.CAMS.CAMSAlm";
        public static readonly string PROCESS_CAMS_DIFF_WINDOW = "Welbetor.IA.iPCS.CENTUMVP.HIS.AlarmSetpoint.UI";

        public static readonly string PROCESSS_GEN_MANAGER = "BKEGenManager";
        public static readonly string PROCESS_CHR_DIFF_WINDOW = "Welbetor.IA.iPCS.CENTUMVP.HIS.TP.DifferenceWindow.UI";
        public static readonly string PROCESS_SYSTEMVIEW = "BKESysView";
        public static readonly string TUNING_PARAMETER_XML = "TuningParameter.xml";

        public static readonly string ALL_USERS_PROFILE = "ALLUSERSPROFILE";
        public static readonly string DETAIL_LOG_FILE_FOLDER = "Welbetor\\IA\\iPCS\\Products\\CentumVP\\ChxTP\\SetAll\\Log";

        //Data Type
        public static readonly Byte FCDBI16 = 12;
        /// <summary>
        /// Each array type code is its scalar code plus one: 12→13, 16→17, 20→21, 24→25, 28→29,
        /// 32→33.
        /// </summary>
        public static readonly Byte FCDBU16 = 16;
        public static readonly Byte FCDBI32 = 20;
        public static readonly Byte FCDBU32 = 24;
        public static readonly Byte FCDBF32 = 28;
        public static readonly Byte FCDBF64 = 32;
        public static readonly Byte FCDBCHR = 8;

        //Data Type Array
        public static readonly Byte FCDBI16S = 13;
        public static readonly Byte FCDBU16S = 17;
        public static readonly Byte FCDBI32S = 21;
        public static readonly Byte FCDBU32S = 25;
        public static readonly Byte FCDBF32S = 29;
        public static readonly Byte FCDBF64S = 33;
        public static readonly Byte FCDBF32SR = 31;

        public static readonly Byte FCDBTCS = 49;
        public static readonly Byte FCDBOther = 44;

        //Pattern
        public static readonly string PATTERN_OF_PERCENT = @"[1-9]{0,1}[0-9](\.[0-9]+)?%";

        /// <summary>
        /// These two name patterns are unanchored, so they also match inside longer text. For
        /// example, ABC[1,2] matches the two-array pattern.
        /// </summary>
        public static readonly string PATTERN_OF_NAME_TWOARRAY = @"\w+\[\d+\,\d+\]";
        public static readonly string PATTERN_OF_NAME_ONEARRAY = @"\w+\[\d+\]";
        /// <summary>
        /// Anchored to the whole string. Each of the four octets must be 0 to 255 with no leading
        /// zero.
        /// </summary>
        public static readonly string PATTERN_OF_IP_V4 =
                @"^((?:(?:((25[0-5])|2[0-4]\d)|((1\d{2})|([1-9]?\d)))\.){3}(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d))))$";

        public static readonly string PERCENT_SIGN = "%";

        public static readonly int TRUE = 1;
        public static readonly int FALSE = 0;

        public static readonly int MAX_SEND_ITEM = 32;
        /// <summary>
        /// SUCCEED, Zero and NO_ERROR are all 0. Wrapper return codes are compared against SUCCEED.
        /// </summary>
        public static readonly uint SUCCEED = 0;
        public static readonly uint Zero = 0;
        public static readonly uint NO_ERROR = 0;
        public static readonly int COMMODE_NORMAL = 0;
        /// <summary>
        /// The usage values are distinct bits, so they can be combined: INIT | ALARM_SETPOINT =
        /// 0x05.
        /// </summary>
        public static readonly int USAGE_TP_INIT = 0x01;
        public static readonly int USAGE_TP_FIXED = 0x02;
        public static readonly int USAGE_ALARM_SETPOINT = 0x04;

        /// <summary>
        /// Length of tag name.
        /// </summary>
        public static readonly int LENGTH_TAG_NAME = 16;

        /// <summary>
        /// Length of item name.
        /// </summary>
        public static readonly int LENGTH_ITEM_NAME = 8;

        /// <summary>
        /// waiting time until treating write status event
        /// </summary>
        public static readonly int WAIT_TIME_PROGRESS = 500; // [ms]

        /// <summary>
        /// definitions of FDA
        /// </summary>
        public static readonly uint FDA_Centum_FunctionType = 1;
        /// <summary>
        /// 13059 is 0x3303, the same value as BKE_PRGID_LIB_PARAMETERALLSET.
        /// </summary>
        public static readonly uint FDA_TpTool_ProgramID = 13059;
        public static readonly uint FDA_TpToolSetting_ActionID = 506;

        #endregion Const Variables

        #region Methods

        /// <summary>
        /// Get current time.
        /// </summary>
        /// <returns>Current time with specific string format.</returns>
        public static string GetTimeString()
        {
            // An empty DateTimeFormatInfo carries invariant names. Day and month abbreviations are
            // therefore English whatever the user culture is.
            return DateTime.Now.ToString(@"ddd MMM dd HH:mm:ss yyyy", new System.Globalization.DateTimeFormatInfo());
        }

        /// <summary>
        /// Get current time that contains time zone.
        /// </summary>
        /// <returns>Current time with specific string format</returns>
        public static string GetTimeWithZoneString()
        {
            // zzz adds the local UTC offset, such as +09:00. The '/' and ':' separators come from
            // the invariant format info, so they stay fixed.
            return DateTime.Now.ToString(@"yyyy/MM/dd HH:mm:ss zzz", new System.Globalization.DateTimeFormatInfo());
        }

        /// <summary>
        /// Get installation path of Centum.
        /// </summary>
        /// <returns>True if the installation path of Centum was found</returns>
        public static bool GetCentumTopPath(string vpProject, ref string installPath)
        {
            // ret never changes. Failures leave through the early returns.
            bool ret = true;
            RegistryKey rootKey = null;

            // Cleared first, so a missing key, a non-string value or an exception all leave it
            // empty for the check below.
            installPath = string.Empty;
            // 1. Gets Centum installation path.
            try
            {
                // Gets the specific sub key
                rootKey = Registry.LocalMachine.OpenSubKey(Misc.REGISTRY_COMMON_KEY_PATH);

                // A missing key returns false without the "Fail to get Centum top path" log.
                if (rootKey == null)
                {
                    return false;
                }

                // Gets the value.
                installPath = rootKey.GetValue(Misc.PROJECT_TOP_PATH_KEY) as string;

                // Closes the sub key.
                rootKey.Close();
            }
            catch (System.Security.SecurityException exception)
            {
                Logger.SetExceptionLog(LogType.Error, BKE_PRGID_LIB_PARAMETERALLSET, "Misc.GetCentumTopPath()", exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                Logger.SetExceptionLog(LogType.Error, BKE_PRGID_LIB_PARAMETERALLSET, "Misc.GetCentumTopPath()", exception);
            }
            catch (Exception exception)
            {
                // Every exception is logged and then falls through to the empty-path check. None
                // propagates to the caller.
                Logger.SetExceptionLog(LogType.Error, BKE_PRGID_LIB_PARAMETERALLSET, "Misc.GetCentumTopPath()", exception);
            }

            // 2.Verify result.
            if (string.IsNullOrEmpty(installPath) == true)
            {
                // Reached when the value is absent, not a string (the "as" cast gives null),
                // empty, or after a caught exception.
                Logger.SetLog(LogType.Error, BKE_PRGID_LIB_PARAMETERALLSET, "Misc.GetCentumTopPath()", "Fail to get Centum top path");
                return false;
            }

            return ret;
        }
        #endregion Methods
    }
}
