/*
 * Turns the tool's start-up arguments into six string settings, rejects the set if any is missing,
 * and then checks the port number and working folder. The constructor does all the work: it scans
 * the flags, fills the private fields, and throws ArgumentException if a value is missing or
 * invalid, so an instance only exists once parsing has succeeded. Project ID, sub project and user
 * name are upper-cased as they are read; the address, port and folder are kept as typed. The
 * working folder check has a side effect: it creates the directory if it does not yet exist. The
 * values are read back through the read-only properties.
 */
using System;
using System.Text.RegularExpressions;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper;
using Welbetor.IA.iPCS.Platform.Infra.Common;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterResource;
using System.IO;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    public class ArgsParser
    {
        /// <summary>
        /// Every field starts as String.Empty and is only ever given a value taken from args, so
        /// none is null. The required-field check therefore treats an absent flag and a flag with
        /// no usable value in the same way.
        /// </summary>
        private string serverAddress = String.Empty;
        private string portNumber = String.Empty;
        private string projectId = String.Empty;
        private string subProjectName = String.Empty;
        private string userName = String.Empty;
        private string workingFolder = String.Empty;

        public string ServerAddress
        {
            get { return serverAddress; }
        }
        public string PortNumber
        {
            get { return portNumber; }
        }
        public string ProjectId
        {
            get { return projectId; }
        }
        public string SubProjectName
        {
            get { return subProjectName; }
        }
        public string UserName
        {
            get { return userName; }
        }
        public string WorkingFolder
        {
            get { return workingFolder; }
        }

        /// <summary>
        /// constructor
        /// the important work to check Start arguments validation.
        /// and set the private members.
        /// </summary>
        /// <param name="args">
        /// Start arguments.
        /// </param>
        public ArgsParser(string[] args)
        {
            /// start arguments is "-ip <IP Addresss> -po <Port Number> -cj <Project ID> -j <Sub Project> -u <User Name> -wf <workingfolder>"
            for (int i = 1; i < args.Length; i++)
            {
                // The loop starts at index 1, so args[0] is never read as a flag. Flags match
                // without regard to case, so "-IP" and "-ip" both work. Tokens that match no flag
                // are skipped silently. If a flag appears twice, the later value overwrites the
                // earlier one.
                if (string.Compare(args[i], "-ip", true) == 0)
                {
                    if (args.Length > i + 1)
                    {
                        // A value that starts with "-" is not consumed. For "-ip -po 8080",
                        // serverAddress stays empty and "-po" is handled as a flag on the next
                        // pass, so the missing address is only reported later by the
                        // required-field check.
                        if (!args[i + 1].StartsWith("-"))
                        {
                            // The pre-increment moves i onto the value, so the loop's own i++ then
                            // steps past it and the value is never examined again as a possible
                            // flag.
                            serverAddress = args[++i];
                        }
                    }
                }
                else if (string.Compare(args[i], "-po", true) == 0)
                {
                    if (args.Length > i + 1)
                    {
                        if (!args[i + 1].StartsWith("-"))
                        {
                            portNumber = args[++i];
                        }
                    }
                }
                else if (string.Compare(args[i], "-cj", true) == 0)
                {
                    if (args.Length > i + 1)
                    {
                        if (!args[i + 1].StartsWith("-"))
                        {
                            /// Making projectid upper to get subproject infomation from CENTUM
                            projectId = args[++i].ToUpper();
                        }
                    }
                }
                else if (string.Compare(args[i], "-j", true) == 0)
                {
                    if (args.Length > i + 1)
                    {
                        if (!args[i + 1].StartsWith("-"))
                        {
                            /// Making sub project name upper
                            subProjectName = args[++i].ToUpper();
                        }
                    }
                }
                else if (string.Compare(args[i], "-u", true) == 0)
                {
                    if (args.Length > i + 1)
                    {
                        if (!args[i + 1].StartsWith("-"))
                        {
                            /// Making user name upper
                            userName = args[++i].ToUpper();
                        }
                    }
                }
                else if (string.Compare(args[i], "-wf", true) == 0)
                {
                    if (args.Length > i + 1)
                    {
                        if (!args[i + 1].StartsWith("-"))
                        {
                            workingFolder = args[++i];
                        }
                    }
                }
            }

            /*
             * must have arguments
             */
            if (string.IsNullOrEmpty(serverAddress)
                || string.IsNullOrEmpty(projectId)
                || string.IsNullOrEmpty(subProjectName)
                || string.IsNullOrEmpty(userName)
                || string.IsNullOrEmpty(portNumber)
                || string.IsNullOrEmpty(workingFolder))
            {
                // Raised when any of the six flags is absent or has no usable value; no port or
                // folder validation runs in that case.
                throw new ArgumentException("Start arguments miss some necessary field.");
            }

            /*
             * validation check
             */
            if (!(
                   CheckPortNumber(portNumber)
                && 
                    CheckWorkingFolder(workingFolder)
                ))
            {
                // Because && short-circuits, an invalid port means CheckWorkingFolder never runs,
                // so no directory is created. The server address is not checked against any format
                // at this point.
                throw new ArgumentException("Some start arguments are invalid.");
            }

        }


        /// <summary>
        /// check the ip address
        /// </summary>
        /// <param name="serverAddress">
        /// IP address of FCS
        /// </param>
        /// <returns>
        /// true : valid
        /// false : invalid
        /// </returns>
        private bool CheckServerAddress(string serverAddress)
        {
            bool flg = true;

            // The result is whatever Regex.IsMatch returns for the pattern held in
            // Misc.PATTERN_OF_IP_V4; a failed match is logged before false is returned.
            flg = Regex.IsMatch(serverAddress, Misc.PATTERN_OF_IP_V4);
            if (!flg)
            {
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Server address is invalid");
            }

            return flg;
        }


        /// <summary>
        /// check the port number
        /// </summary>
        /// <param name="protNumber">
        /// the port number 
        /// </param>
        /// <returns>
        /// true : valid
        /// false : invali
        /// </returns>
        private bool CheckPortNumber(string protNumber)
        {
            bool flg = true;
            uint portnum;

            flg = UInt32.TryParse(protNumber, out portnum);
            // Example: "8080" parses and is kept. "65536" parses but is above 65535, so it is
            // rejected. "-1" and "80a" fail TryParse, because UInt32 does not accept a sign or
            // trailing text. "0" passes, since only the upper bound can reject a parsed value.
            if (!flg || portnum < 0 || 65535 < portnum)
            {
                flg = false;
                Logger.SetLog(LogType.Error, 0, this.GetType().FullName, "Port number is invalid");
            }

            return flg;
        }
 

        /// <summary>
        /// Check the WorkingFolder valid.
        /// if the WorkingFolder is not exist , create the WorkingFolder
        /// </summary>
        /// <param name="path">
        /// the path of Containing generation file
        /// </param>
        /// <returns>
        /// true : valid
        /// false : invalid
        /// </returns>
        private bool CheckWorkingFolder(string path)
        {
            bool flg = true;

            // If the folder is missing it is created here, during construction, so a parser that
            // succeeds leaves the directory in place on disk.
            flg = Directory.Exists(path);
            if (!flg)
            {
                try
                {
                    /*
                     * create folder
                     */
                    Directory.CreateDirectory(path);
                    flg = true;
                }
                catch (UnauthorizedAccessException e)
                {
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, e);
                }
                catch (ArgumentException e)
                {
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, e);
                }
                catch (PathTooLongException e)
                {
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, e);
                }
                catch (DirectoryNotFoundException e)
                {
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, e);
                }
                catch (IOException e)
                {
                    // PathTooLongException and DirectoryNotFoundException derive from IOException,
                    // so their catches must stay above this one; C# rejects a base-type catch
                    // placed ahead of a derived one. Exception types not listed here propagate out
                    // of the constructor.
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, e);
                }
                catch (NotSupportedException e)
                {
                    Logger.SetExceptionLog(LogType.Error, 0, this.GetType().FullName, e);
                }
            }

            // Returns true if the folder already existed or was just created, and false after any
            // caught failure, which has been logged as an exception.
            return flg;
        }


    }   /// ArgsParser class
}
