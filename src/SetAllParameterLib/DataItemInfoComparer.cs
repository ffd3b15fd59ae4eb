using SetAllParameterWrapper = Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper;
using System;
using System.Collections.Generic;

namespace Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib
{
    /// <summary>
    /// Comparer used by DataItemInfo to compare object of same type
    /// </summary>
    public class DataItemInfoComparer : IEqualityComparer<SetAllParameterWrapper.DataItemInfo>
    {
        /// <summary>
        /// Compare is item equals with tag name and apm path.
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns></returns>
        public bool Equals(SetAllParameterWrapper.DataItemInfo item1, SetAllParameterWrapper.DataItemInfo item2)
        {
            bool isDuplicated = false;
            // Both fields are compared ordinally and case-sensitively, and two null values count
            // as equal. A null item throws.
            if (string.Equals(item1.tagName, item2.tagName) && string.Equals(item1.apmPath, item2.apmPath))
            {
                isDuplicated = true;
            }
            return isDuplicated;
        }

        public int GetHashCode(SetAllParameterWrapper.DataItemInfo obj)
        {
            int tagHash = (obj.tagName == null) ? 0 : obj.tagName.GetHashCode();
            int pathHash = (obj.apmPath == null) ? 0 : obj.apmPath.GetHashCode();
            // XOR keeps equal items on equal hashes. Items with tag name and path swapped collide,
            // which costs only lookup speed.
            return tagHash ^ pathHash;
        }
    }
}
