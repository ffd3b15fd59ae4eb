using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SetAllParameterWrapper = Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper;
using Welbetor.IA.iPCS.Platform.Infra.Common;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    /// <summary>
    /// 10% or 100P will be saved in ASSY [tag] file. It should be converted to actaul value.
    /// This class provide methods of converting percentage to actaul value based on range info of tags.
    /// </summary>
    public class PercentageConverter
    {
        /// <summary>
        /// Because AIN or PULSE tag don't have MSL and MSH , they are treated as same range type.
        /// </summary>
        public const string RANGE_TYPE_3 = "3";
        /// <summary>
        /// Range types are compared as exact strings. "8,81" must have no space after the comma.
        /// </summary>
        public const string RANGE_TYPE_881 = "8,81";
        public const string RANGE_TYPE_89 = "8,9";
        public const string RANGE_TYPE_7 = "7";
        public const string RANGE_TYPE_781 = "7,81";
        public const string RANGE_TYPE_1081 = "10,81";
        public const string RANGE_TYPE_9 = "9";

        /// <summary>
        /// a instance of self for singleton define.
        /// </summary>
        private static PercentageConverter instance;

        /// <summary>
        /// used to analyze whether the tag is exist, and get info from range block..
        /// </summary>
        private string projectName;
        private string fcsName;

        /// <summary>
        /// Save values of SL, SH, MSL, MSH
        /// </summary>
        private Dictionary<string, RangeItemInfo> rangeItemMap = new Dictionary<string, RangeItemInfo>();

        /// <summary>
        /// Save values of SL, SH, MSL, MSH
        /// </summary>
        public struct RangeItemInfo
        {
            public double SH;
            public double SL;
            public double MSH;
            public double MSL;
        }

        /// <summary>
        /// Explains the singleton constructor.
        /// </summary>
        public PercentageConverter()
        {
        }

        /// <summary>
        /// Instance for singleton pattern.
        /// </summary>
        /// <returns></returns>
        public static PercentageConverter GetInstance()
        {
            // The constructor is public, so other instances can exist besides this shared one.
            // Each keeps its own range cache.
            if (instance == null)
            {
                instance = new PercentageConverter();
            }

            return instance;
        }

        /// <summary>
        /// Set project and station, and clear saved ranges.
        /// </summary>
        /// <param name="vpProjectName"></param>
        /// <param name="stationName"></param>
        public void Initialize(string vpProjectName, string stationName)
        {
            this.projectName = vpProjectName;
            this.fcsName = stationName;
            // The cache is keyed by tag name only. Clearing it stops a range fetched for a
            // previous project or station from being reused.
            this.rangeItemMap.Clear();
        }

        /// <summary>
        /// Determine whether the value is percentage.
        /// According to ESD_Engineering_DBG_Centum J7.01.10.doc, Ch.10.3.1
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool IsPercentage(TuningParameterData parameter)
        {
            bool ret = false;

            // Only these range types are checked for a percentage. Values of any other range type
            // are taken as they are.
            if (parameter.rangeType == PercentageConverter.RANGE_TYPE_3
                || parameter.rangeType == PercentageConverter.RANGE_TYPE_881
                || parameter.rangeType == PercentageConverter.RANGE_TYPE_89
                || parameter.rangeType == PercentageConverter.RANGE_TYPE_7
                || parameter.rangeType == PercentageConverter.RANGE_TYPE_781
                || parameter.rangeType == PercentageConverter.RANGE_TYPE_1081
                || parameter.rangeType == PercentageConverter.RANGE_TYPE_9)
            {
                // Character typed item should never be percentage value
                if (parameter.dataType != Misc.FCDBCHR)
                {
                    // Matches one or two digits, an optional decimal part and a %, such as 50% or
                    // 7.5%. The pattern is unanchored, so it can match part of a longer value; a
                    // null value throws.
                    if (Regex.IsMatch(parameter.dataValue, Misc.PATTERN_OF_PERCENT))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Convert value from percentage to actual value.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="actualValue"></param>
        /// <returns></returns>
        public bool Convert(TuningParameterData parameter, out string actualValue)
        {
            bool ret = false;
            double upperLimit = 0;
            double lowerLimit=0 ;

            actualValue = string.Empty;

            // Get upper, lower limit.
            ret = GetParameterRange(parameter, out upperLimit,out lowerLimit);

            // Calculate.
            if (ret)
            {
                ret = this.Calculate(parameter, upperLimit, lowerLimit , out actualValue);
            }

            return ret;
        }

        /// <summary>
        /// Get uppler limit and lower limit.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="upperLimit"></param>
        /// <param name="lowerLimit"></param>
        /// <returns></returns>
        private bool GetParameterRange(TuningParameterData parameter, out double upperLimit,out double lowerLimit)
        {
            bool ret = true;

            upperLimit = 0;
            lowerLimit = 0;

            RangeItemInfo info = new RangeItemInfo();

            // A tag never fetched, or whose fetch failed, has no entry and gives false.
            if (this.rangeItemMap.TryGetValue(parameter.tagName, out info) == false)
            {
                ret = false;
            }

            if (ret)
            {
                // Types 3, 8,81, 8,9 and 9 use SH/SL. Types 7, 7,81 and 10,81 use MSH/MSL.
                switch (parameter.rangeType)
                {
                    case PercentageConverter.RANGE_TYPE_3:
                    case PercentageConverter.RANGE_TYPE_881:
                    case PercentageConverter.RANGE_TYPE_89:
                    case PercentageConverter.RANGE_TYPE_9:
                        upperLimit = info.SH;
                        lowerLimit = info.SL;
                        break;

                    case PercentageConverter.RANGE_TYPE_7:
                    case PercentageConverter.RANGE_TYPE_781:
                    case PercentageConverter.RANGE_TYPE_1081:
                        upperLimit = info.MSH;
                        lowerLimit = info.MSL;
                        break;

                    default:
                        ret = false;
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Calculate for actual value.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="upperLimit"></param>
        /// <param name="lowerLimit"></param>
        /// <param name="actualValue"></param>
        /// <returns></returns>
        private bool Calculate(TuningParameterData parameter, double upperLimit, double lowerLimit, out string actualValue)
        {
            bool ret = true;

            double percentValue = 0;

            // Get rid of the percentage sign.
            // For Lower than 10 values just got the value for example 9 not 09. Therefore we obtained an error of argument exception.
            string value = parameter.dataValue.Substring(0, parameter.dataValue.Length - 1); // removed the percentage sign.

            // Conver string to double.
            actualValue = string.Empty;
            if (double.TryParse(value, out percentValue) == false)
            {
                Logger.SetLog(LogType.Error,Misc.BKE_PRGID_LIB_PARAMETERALLSET,this.GetType().FullName, string.Format("Cannot convert {0} to float",value));
                return false;
            }

            double actualData = 0;
            switch (parameter.rangeType)
            {
                case PercentageConverter.RANGE_TYPE_3:
                case PercentageConverter.RANGE_TYPE_7:
                    // Range = (upperLimit - lowerLimit).
                    actualData = ((upperLimit - lowerLimit) * percentValue / 100) + lowerLimit;
                    break;

                // Tag has MSL, MSH, SL, SH.
                case PercentageConverter.RANGE_TYPE_881:
                case PercentageConverter.RANGE_TYPE_89:
                case PercentageConverter.RANGE_TYPE_781:
                case PercentageConverter.RANGE_TYPE_1081:
                case PercentageConverter.RANGE_TYPE_9:
                    // Range = (upperLimit - lowerLimit).
                    actualData = (upperLimit - lowerLimit) * percentValue / 100;
                    break;

                default:
                    ret = false;
                    break;
            }

            if (ret == true)
            {
                actualValue = actualData.ToString();
            }

            return ret;
        }

        /// <summary>
        /// get and save a batch of ranges
        /// </summary>
        /// <param name="tagList"></param>
        public uint GetRanges(List<string> tagList)
        {
            uint ret = 0;
            SetAllParameterWrapper.CBKECSEdaBlockRangeWrapper edaRangeObj = new SetAllParameterWrapper.CBKECSEdaBlockRangeWrapper();
            // Uses the project and station set by Initialize, so Initialize must run first.
            ret = edaRangeObj.OpenFunc(this.projectName, this.fcsName);
            if (ret == Misc.SUCCEED)
            {
                double sl, sh, msl, msh;
                foreach (string tag in tagList)
                {
                    // Tags already cached are skipped. Repeated or duplicate tags are fetched
                    // once, while a tag whose fetch failed is tried again on the next call.
                    if (this.rangeItemMap.Keys.Contains(tag) == false)
                    {
                        sl = sh = msl = msh = 0;
                        // ret is overwritten for each fetched tag. The result is the code of the
                        // last fetch, or OpenFunc's code if nothing was fetched, and earlier
                        // failures appear only in the log.
                        ret = edaRangeObj.GetRangeFunc(tag, ref sl, ref sh, ref msl, ref msh);
                        if (ret == Misc.SUCCEED)
                        {
                            RangeItemInfo item = new RangeItemInfo();
                            item.SL = sl;
                            item.SH = sh;
                            item.MSL = msl;
                            item.MSH = msh;
                            this.rangeItemMap.Add(tag, item);
                        }
                        else
                        {
                            Logger.SetLog(LogType.Error, Misc.BKE_PRGID_LIB_PARAMETERALLSET, 
                                          this.GetType().FullName, 
                                          string.Format("Cannot get range of tag {0}",tag));
                        }
                    }
                }
                // Closed only when OpenFunc succeeded.
                edaRangeObj.CloseFunc();
            }
            return ret;
        }
    }
}
