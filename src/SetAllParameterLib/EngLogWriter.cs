/*
 * Sends messages to the engineering log system through static calls on CBKCHistoryLogWrapper, all
 * under the program ID Misc.BKE_PRGID_LIB_PARAMETERALLSET. Debug messages go straight out. Errors
 * are first registered with their code and then written for the given project. Any other enum
 * value is ignored.
 */
using System;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterResource;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    public class EngLogWriter
    {
        public static void OutputEngLog(string vpProject, EngLogType logType, string message, UInt32 errorCode)
        {
            switch (logType)
            {
                case EngLogType.Debug:
                    // Debug output passes the fixed argument 4; errorCode is not used on this
                    // path.
                    CBKCHistoryLogWrapper.BKCPutDebugLogFunc(vpProject,
                        4,
                        (uint)Misc.BKE_PRGID_LIB_PARAMETERALLSET,
                        message);
                    break;
                case EngLogType.Error:
                    // The error is registered before BKCPutErrorLogFunc is called for the project,
                    // and that call receives no message or code of its own, so the two calls must
                    // stay in this order.
                    CBKCHistoryLogWrapper.BKCSetErrorFunc(Misc.BKE_PRGID_LIB_PARAMETERALLSET,
                        errorCode,
                        message);
                    CBKCHistoryLogWrapper.BKCPutErrorLogFunc(vpProject);
                    break;
                default:
                    break;
            }
        }
        
        /* write to log system for parameter all set */
        public static void OutputEngHist(string vpProject, ENGHistLogType logType, string phase, string loadType, string station, string message)
        {
            // The history log is initialised again on every call for this project and station,
            // with an empty third argument. This runs even when logType matches no case below.
            CBKCHistoryLogWrapper.BKCInitHistoryLogFunc(vpProject, station, "");

            switch (logType)
            {
                case ENGHistLogType.Process:     
                    CBKCHistoryLogWrapper.BKCPutHistoryLogProcessFunc(phase, message);
                    break;
                case ENGHistLogType.Load:
                    /// load type is "By Tag", "By File" and so on.
                    CBKCHistoryLogWrapper.BKCPutHistoryLogLoadFunc(loadType, phase, station);
                    break;
                default:
                    break;
            }
        }
    }
}
