// Stand-in for Wrapper.SetAllParameterWrapper, the wrapper of CENTUM VP's native engineering
// libraries and of the communication with the FCSs. It works on a simulated VP project on disk:
// <CENTUM top>/eng/BKProject/<VP project>, the top named by the registry (HKLM
// SOFTWARE\WELBETOR\CS3K\COMMON, value TOP). The project folder holds Project.ini (its settings),
// one <FCS>.fcs file per FCS (a line TAG.ITEM=VALUE for each data item) and the log files
// that these calls append to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper
{
    /// <summary>
    /// The simulated VP project on disk.
    /// </summary>
    internal static class VPProjectStore
    {
        /// <summary>
        /// The project that CBKEFilePathWrapper.InitProject opened last: the calls that take no project use it.
        /// </summary>
        internal static string CurrentProject;

        internal static string Folder(string project)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WELBETOR\CS3K\COMMON");
            string top = key == null ? null : key.GetValue("TOP") as string;
            return string.IsNullOrEmpty(top) ? null : Path.Combine(Path.Combine(Path.Combine(top, "eng"), "BKProject"), project ?? string.Empty);
        }

        internal static string FcsFile(string project, string station)
        {
            return Path.Combine(Folder(project) ?? string.Empty, station + ".fcs");
        }

        internal static string Setting(string project, string name)
        {
            string path = Path.Combine(Folder(project) ?? string.Empty, "Project.ini");
            if (project == null || !File.Exists(path))
            {
                return null;
            }
            return File.ReadAllLines(path).Where(line => line.StartsWith(name + "=")).Select(line => line.Substring(name.Length + 1).Trim()).FirstOrDefault();
        }

        internal static bool InList(string project, string name, string value)
        {
            return (Setting(project, name) ?? string.Empty).Split(',', ' ').Contains(value);
        }

        internal static bool HasTag(string[] lines, string tag)
        {
            return lines.Any(line => line.StartsWith(tag + "."));
        }

        internal static bool Append(string project, string fileName, string record)
        {
            string folder = Folder(project);
            if (project == null || folder == null || !Directory.Exists(folder))
            {
                return false;
            }
            File.AppendAllText(Path.Combine(folder, fileName), record + Environment.NewLine);
            return true;
        }

        internal static string Now()
        {
            return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }

    public class DataItemInfo
    {
        public string apmPath;
        public string tagName;
        public string dataItemName;
        public short array1;
        public short array2;
        public string dataValue;
        public string oriDataValue;
        public byte dataType;
        public byte dataSize;
        public int dataFlag;
        public uint result;
    }

    public struct BKETagTblInfo
    {
        public string tagName;
        public string statinName;
    }

    /// <summary>
    /// Writes data items into the FCSs.
    /// </summary>
    public static class CBKEUtilDataItemSetWrapper
    {
        private const uint BKEERR_DATAITEMSET_FAIL = 0x20310001;
        private const uint BKEERR_DATAITEMSET_COMERROR = 0x20310002;
        private const uint BKEERR_DATAITEMSET_FCS_DOWN = 0x20310006;
        private const uint TAG_NOT_EXIST = 0x8EC5;
        private const uint ITEM_NOT_EXIST = 0x8EC6;

        private static bool communicating;

        public static uint InitializeSetDataItem()
        {
            communicating = true;
            return 0;
        }

        public static uint TerminateSetDataItem()
        {
            communicating = false;
            return 0;
        }

        public static uint SetDataItemList(ref string project, ref string user, ref string station, ref List<DataItemInfo> items, uint count)
        {
            string path = VPProjectStore.FcsFile(project, station);
            uint failure = !communicating ? BKEERR_DATAITEMSET_COMERROR
                : VPProjectStore.InList(project, "DownStations", station) || !File.Exists(path) ? BKEERR_DATAITEMSET_FCS_DOWN : 0;
            if (failure != 0)
            {
                items.ForEach(item => item.result = failure);
                return failure;
            }

            string[] lines = File.ReadAllLines(path);
            foreach (DataItemInfo item in items.Take((int)count))
            {
                string key = item.tagName + "." + item.dataItemName
                    + (item.array1 > 0 ? "[" + item.array1 + (item.array2 > 0 ? "," + item.array2 : string.Empty) + "]" : string.Empty);
                int index = Array.FindIndex(lines, line => line.StartsWith(key + "="));
                item.result = index >= 0 ? 0 : VPProjectStore.HasTag(lines, item.tagName) ? ITEM_NOT_EXIST : TAG_NOT_EXIST;
                if (index >= 0)
                {
                    lines[index] = key + "=" + item.dataValue;
                }
            }
            File.WriteAllLines(path, lines);
            return items.Any(item => item.result != 0) ? BKEERR_DATAITEMSET_FAIL : 0;
        }
    }

    public class CBKEFilePathWrapper
    {
        public const uint ERR_NO_PROJECT = 2;
        private const uint ERR_SYS_SETTING = 3;

        private string projectFolder;

        public uint InitProject(string project)
        {
            return this.InitProject(ref project);
        }

        public uint InitProject(ref string project)
        {
            string folder = VPProjectStore.Folder(project);
            if (folder == null)
            {
                return ERR_SYS_SETTING;
            }
            if (!Directory.Exists(folder))
            {
                return ERR_NO_PROJECT;
            }
            this.projectFolder = folder;
            VPProjectStore.CurrentProject = project;
            return 0;
        }

        public uint GetSystemTagRefrencePath(ref string path)
        {
            if (this.projectFolder == null)
            {
                return ERR_NO_PROJECT;
            }
            path = this.projectFolder;
            return 0;
        }
    }

    /// <summary>
    /// The tag reference DB of the project, computed from the FCS data.
    /// </summary>
    public class CBKEEdaRefTagWrapper
    {
        private string dbPath;
        private List<BKETagTblInfo> table;

        public int DBOpen(string path, int mode, int option)
        {
            if (!Directory.Exists(path))
            {
                return 1;
            }
            this.dbPath = path;
            return 0;
        }

        public int TagTblOpen(int mode, int option)
        {
            if (this.dbPath == null)
            {
                return 1;
            }
            this.table = new List<BKETagTblInfo>();
            foreach (string file in Directory.GetFiles(this.dbPath, "*.fcs"))
            {
                string station = Path.GetFileNameWithoutExtension(file);
                this.table.AddRange(File.ReadAllLines(file).Where(line => line.Contains("."))
                    .Select(line => line.Substring(0, line.IndexOf('.'))).Distinct()
                    .Select(tag => new BKETagTblInfo { tagName = tag, statinName = station }));
            }
            return 0;
        }

        /// <summary>
        /// Each tag that stands on more than one FCS, once for each of its stations.
        /// </summary>
        public int TagTblDoubleList(ref BKETagTblInfo[] list)
        {
            if (this.table == null)
            {
                return 1;
            }
            list = this.table.GroupBy(info => info.tagName).Where(group => group.Count() > 1).SelectMany(group => group).ToArray();
            return 0;
        }

        public void TagTblClose()
        {
            this.table = null;
        }

        public void DBClose()
        {
            this.dbPath = null;
        }
    }

    public class CBKECSEdaBlockRangeWrapper
    {
        private string[] lines;

        public uint OpenFunc(string project, string station)
        {
            string path = VPProjectStore.FcsFile(project, station);
            if (!File.Exists(path))
            {
                return 1;
            }
            this.lines = File.ReadAllLines(path);
            return 0;
        }

        public uint GetRangeFunc(string tag, ref double sl, ref double sh, ref double msl, ref double msh)
        {
            if (this.lines == null || !VPProjectStore.HasTag(this.lines, tag))
            {
                return 1;
            }
            sl = this.RangeItem(tag, "SL");
            sh = this.RangeItem(tag, "SH");
            msl = this.RangeItem(tag, "MSL");
            msh = this.RangeItem(tag, "MSH");
            return 0;
        }

        public void CloseFunc()
        {
            this.lines = null;
        }

        private double RangeItem(string tag, string item)
        {
            string line = this.lines.FirstOrDefault(l => l.StartsWith(tag + "." + item + "="));
            return line == null ? 0 : double.Parse(line.Substring(line.IndexOf('=') + 1), CultureInfo.InvariantCulture);
        }
    }

    public static class CVhfNthmiWrapper
    {
        public const int NORMALCOMMODE = 0;

        public static int VhfQueryComModeFunc(ref int commMode)
        {
            string mode = VPProjectStore.Setting(VPProjectStore.CurrentProject, "ComMode");
            if (mode == null)
            {
                return 1;
            }
            commMode = int.Parse(mode);
            return 0;
        }
    }

    public static class CBKECommonWrapper
    {
        public static uint BKEEngIsCurrentProjectFunc(string project, ref int isCurrent)
        {
            string current = VPProjectStore.Setting(project, "CurrentProject");
            if (current == null)
            {
                return 1;
            }
            isCurrent = int.Parse(current);
            return 0;
        }

        public static void BKCEndLogFunc()
        {
            CBKCHistoryLogWrapper.BKCInitHistoryLogFunc(null, null, null);
        }
    }

    public static class CBKEEdaWrapper
    {
        public static int BKEEdaCheckBKTestByStatinoName(string project, string station, ref int isTest)
        {
            if (VPProjectStore.Setting(project, "TestStations") == null)
            {
                return 1;
            }
            isTest = VPProjectStore.InList(project, "TestStations", station) ? 1 : 0;
            return 0;
        }
    }

    /// <summary>
    /// FDA access control and audit trail.
    /// </summary>
    public static class CBKEFdaWrapper
    {
        public static int IsLogonSystemView(uint functionType, uint programId, string programName, uint actionId)
        {
            return VPProjectStore.Setting(VPProjectStore.CurrentProject, "SystemViewLogon") == "1" ? 1 : 0;
        }

        public static uint FDACheckAccessPermission(uint functionType, ushort programId, uint actionId, uint option, string project, string station, string target)
        {
            return VPProjectStore.InList(project, "FdaDeniedStations", station) ? 1u : 0u;
        }

        public static uint GetEngineerName(uint functionType, out string engineerName)
        {
            engineerName = VPProjectStore.Setting(VPProjectStore.CurrentProject, "Engineer");
            return engineerName == null ? 1u : 0u;
        }

        public static uint PutFDALogAndFile(uint functionType, ushort programId, uint actionId, string programName, string project, string reason,
            string log, string station, uint logKind, string file)
        {
            string record = string.Format("{0},{1},{2},{3},{4},{5}{6}{7}", VPProjectStore.Now(), programName, project, station,
                VPProjectStore.Setting(project, "Engineer"), reason, Environment.NewLine, log);
            return VPProjectStore.Append(project, "Audit.log", record) ? 0u : 1u;
        }
    }

    /// <summary>
    /// Engineering history, error and debug log.
    /// </summary>
    public static class CBKCHistoryLogWrapper
    {
        private static string historyProject;
        private static string historyStation;
        private static string error;

        public static void BKCPutDebugLogFunc(string project, int level, uint programId, string message)
        {
            VPProjectStore.Append(project, "Debug.log", string.Format("{0},{1},0x{2:X},{3}", VPProjectStore.Now(), level, programId, message));
        }

        public static void BKCSetErrorFunc(ushort programId, uint errorCode, string message)
        {
            error = string.Format("0x{0:X},0x{1:X},{2}", programId, errorCode, message);
        }

        public static void BKCPutErrorLogFunc(string project)
        {
            VPProjectStore.Append(project, "Error.log", VPProjectStore.Now() + "," + error);
        }

        public static void BKCInitHistoryLogFunc(string project, string station, string user)
        {
            historyProject = project;
            historyStation = station;
        }

        public static void BKCPutHistoryLogProcessFunc(string phase, string message)
        {
            VPProjectStore.Append(historyProject, "History.log", string.Format("{0},{1},process,{2},{3}", VPProjectStore.Now(), historyStation, phase, message));
        }

        public static void BKCPutHistoryLogLoadFunc(string loadType, string phase, string station)
        {
            VPProjectStore.Append(historyProject, "History.log", string.Format("{0},{1},load,{2},{3}", VPProjectStore.Now(), station, phase, loadType));
        }
    }

    /// <summary>
    /// One record of the change history.
    /// </summary>
    public class CBKECHGHistLogWrapper
    {
        internal string Label;

        public uint SetData(uint actionId, ushort programId, string programName, string station)
        {
            this.Label = string.Format("{0},{1},{2},{3}", station, programName, programId, actionId);
            return 0;
        }
    }

    /// <summary>
    /// The change history, where each set FCS gets its label.
    /// </summary>
    public static class CBKECHGHISTSVRAccessWrapper
    {
        public static uint RecordLog(uint functionType, string project, string station, int kind, string comment, CBKECHGHistLogWrapper histLog)
        {
            return VPProjectStore.Append(project, "ChangeHistory.log", VPProjectStore.Now() + "," + histLog.Label) ? 0u : 1u;
        }
    }
}
