using System;
using System.Threading;
using System.Diagnostics;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper;
using Welbetor.IA.iPCS.Platform.Infra.Common;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterResource;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    public class EnvironmentChecker
    {
        /// <summary>
        /// single Instance check
        /// </summary>
        /// <param name="mutexName">
        /// mutex name
        /// </param>
        /// <param name="instanceMutex">
        /// mutex object
        /// </param>
        /// <returns>
        /// flag for single instance
        /// true   : alone single instance, 
        /// false  : other single insstance
        /// </returns>
        public static bool CheckSingleInstance(string mutexName, out Mutex instanceMutex)
        {
            instanceMutex = null;

            // flag check is only single instance
            bool isSingleInstance;

            try
            {
                // Requests initial ownership. isSingleInstance is false when a mutex of this name
                // already exists. The caller must keep the returned mutex alive for the check to
                // keep holding.
                instanceMutex = new Mutex(true, mutexName, out isSingleInstance);
            }
            catch (Exception)
            {
                // Any failure to create or open the mutex is treated as another instance running.
                return false;
            }

            return isSingleInstance;
        }

        /// <summary>
        /// check is sub project exist
        /// </summary>
        /// <param name="vpProject">
        /// project id 
        /// </param>
        /// <returns>
        /// true: normal
        /// false: the project is not exist
        /// </returns>
        public static bool CheckSubProject(string vpProject)
        {
            // Stays false unless InitProject returns SUCCEED. Codes other than SUCCEED and
            // ERR_NO_PROJECT are also logged.
            bool flg = false;
            uint rtn = 0;

            CBKEFilePathWrapper bkepath = new CBKEFilePathWrapper();

            rtn = bkepath.InitProject(vpProject);
            if (rtn == CBKEFilePathWrapper.ERR_NO_PROJECT) // FILE_NOT_FOUND
            {
                /*
                 * the project isn't exist -> error
                 */
                flg = false;
            }
            else if (rtn == Misc.SUCCEED)
            {
                /*
                 * get the project path -> normal;
                 */
                flg = true;
            }
            else
            {
                /*
                 * error
                 */
                Logger.SetLog(LogType.Error, 0, "EnvironmentChecker.CheckSubProject()",
                    "BKCERR_COM_SYS_SETTING error is occurred in CBKEFilePathWrapper.InitProject()");
            }

            return flg;
        }

        /// <summary>
        /// check is system view start-up
        /// </summary>
        /// <returns>
        /// true   : FDA is enable
        /// false  : FDA is unenable
        /// </returns>
        public static bool CheckSystemView()
        {
            bool flg = false;

            int rtn = CBKEFdaWrapper.IsLogonSystemView(Misc.FDA_Centum_FunctionType, // for wrapper
                Misc.FDA_TpTool_ProgramID,
                DisplayMessage.FDA_TpTool_ProgramName,
                Misc.FDA_TpToolSetting_ActionID);
            // Only the wrapper's TRUE value counts as logged on. Any other return gives false.
            flg = (rtn == Misc.TRUE) ? true : false;

            return flg;
        }

        /// <summary>
        /// check current sub project
        /// </summary>
        /// <param name="vpProject">
        /// project id 
        /// </param>
        /// <returns>
        /// true: normal
        /// false: the project is not current sub project
        /// </returns>
        public static bool CheckCurrectProject(string vpProject)
        {
            bool flg = false;
            int currntProjectFlag = 0;

            // A wrapper failure is logged and also reported as not current.
            if (CBKECommonWrapper.BKEEngIsCurrentProjectFunc(vpProject, ref currntProjectFlag) == Misc.SUCCEED)
            {
                flg = (currntProjectFlag == Misc.TRUE) ? true : false;
            }
            else
            {
                Logger.SetLog(LogType.Error, 0, "EnvironmentChecker.CheckCurrentProject()",
                    "Error in checking whether vp project is current project");
            }

            return flg;
        }

        /// <summary>
        /// check system view is started
        /// </summary>
        /// <param name="processName">
        /// process name
        /// </param>
        /// <returns>
        /// true : started process
        /// false: normal
        /// </returns>
        private static bool CheckStartedProcess(string processName)
        {
            bool flg = false;
            Process[] processes = null;
            try
            {
                processes = Process.GetProcessesByName(processName);
            }
            catch (Exception ex)
            {
                // A lookup failure is reported as no process found rather than thrown.
                flg = true;
                Logger.SetExceptionLog(LogType.Error, 0, "EnvironmentChecker.CheckStartedProcess()", ex);
            }

            if (flg == false)
            {
                if (processes != null && processes.Length > 0)
                {
                    // True when at least one process has this name.
                    return true;
                }
            }

            return false;
        }
    }
}
