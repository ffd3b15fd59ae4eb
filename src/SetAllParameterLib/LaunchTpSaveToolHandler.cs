/*
 * Collects the names of FCSs that were written successfully and later starts the TP save tool once
 * for all of them. Callers take the shared instance from GetInstance, record each FCS with
 * AppendFcsRecord, check NeedStartTpSaveTool, and then call LaunchTpSaveTool with the VP project
 * name. That method finds the tool under the installation path read from the registry and passes
 * the project and every recorded FCS on one command line.
 */
using Welbetor.IA.iPCS.Platform.Infra.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    /// <summary>
    /// handler launching tp save tool
    /// </summary>
    public class LaunchTpSaveToolHandler
    {
        /// <summary>
        /// singleton pattern
        /// </summary>
        static LaunchTpSaveToolHandler handler;

        /// <summary>
        /// is starting needed
        /// </summary>
        public bool NeedStartTpSaveTool
        {
            get
            {
                // True once at least one FCS has been recorded; LaunchTpSaveTool does not empty
                // the list, so it stays true after a launch.
                if (fcsList.Count != 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// save fcs which succeeds writing
        /// </summary>
        List<string> fcsList = new List<string>();

        /// <summary>
        /// private constructor for singleton pattern
        /// </summary>
        private LaunchTpSaveToolHandler() { }

        /// <summary>
        /// singleton pattern
        /// </summary>
        /// <returns></returns>
        public static LaunchTpSaveToolHandler GetInstance()
        {
            if (handler == null)
            {
                handler = new LaunchTpSaveToolHandler();
            }
            return handler;
        }

        /// <summary>
        /// save fcs record
        /// </summary>
        /// <param name="fcs"></param>
        public void AppendFcsRecord(string fcs)
        {
            // List.Contains uses ordinary case-sensitive string equality: "FCS0101" recorded twice
            // is kept once, but "fcs0101" would become a second entry.
            if (fcsList.Contains(fcs) == false)
                fcsList.Add(fcs);
        }

        /// <summary>
        /// launch tp save tool
        /// </summary>
        /// <param name="vpProjectName"></param>
        public void LaunchTpSaveTool(string vpProjectName)
        {
            if (fcsList == null || fcsList.Count == 0)
                return;
            string centumTopPath = string.Empty;
            string program = string.Empty;
            string arguments = string.Empty;            

            // When the registry lookup fails, GetCentumTopPath has already logged it and the tool
            // is not started.
            if (Misc.GetCentumTopPath(vpProjectName, ref centumTopPath) == true)
            {
                program = Path.Combine(centumTopPath, Misc.CENTUM_PROGRAM);
                program = Path.Combine(program, Misc.TP_SAVE_TOOL_NAME);
                // Example: project "My PJT" with FCS0101 and FCS0102 recorded gives -j "My PJT" -s
                // FCS0101 FCS0102, with the FCSs in recording order.
                arguments += String.Format(Misc.TP_SAVE_TOOL_ARGUMENTS_FORMAT, QuoteArgument(vpProjectName));
                foreach (string fcs in fcsList)
                {
                    arguments += " " + QuoteArgument(fcs);
                }

                // These three kinds of start failure are logged and not rethrown; the method
                // returns normally either way.
                try
                {
                    Process.Start(program, arguments);
                }
                catch (InvalidOperationException ex)
                {
                    Logger.SetExceptionLog(LogType.Error, Misc.BKE_PRGID_LIB_PARAMETERALLSET, this.GetType().FullName, ex);
                }
                catch (Win32Exception ex)
                {
                    Logger.SetExceptionLog(LogType.Error, Misc.BKE_PRGID_LIB_PARAMETERALLSET, this.GetType().FullName, ex);
                }
                catch (FileNotFoundException ex)
                {
                    Logger.SetExceptionLog(LogType.Error, Misc.BKE_PRGID_LIB_PARAMETERALLSET, this.GetType().FullName, ex);
                }
            }
        }

        /// <summary>
        /// quote a command line argument that holds white space or quotes
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string QuoteArgument(string value)
        {
            // Null, empty, and values without a space, tab or double quote pass through unchanged.
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new char[] { ' ', '\t', '"' }) < 0)
                return value;
            // Backslashes in front of a quote are doubled and the quote is escaped, so a\"b
            // becomes a\\\"b. Trailing backslashes are doubled next so that they do not escape the
            // closing quote, so C:\My Dir\ ends up as "C:\My Dir\\".
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
