/*
 * Checks the cases where PercentageConverter gives no converted value: a tag whose ranges cannot
 * be read, a character data item, and a percentage value that is not a number.
 */
using System.Collections.Generic;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Xunit;

namespace SetAllParameter.Tests
{
    public class PercentageConverterTests
    {
        [Fact]
        public void PercentageIsNotConvertedForACharacterItemATagWithoutRangeOrNoNumber()
        {
            PercentageConverter converter = new PercentageConverter();
            converter.Initialize(Sample.VpProject, "FCS0101");
            TuningParameterData parameter = new TuningParameterData { tagName = "FIC999", dataItemName = "SV", dataValue = "50%", dataType = Misc.FCDBF32, rangeType = "3" };

            Assert.NotEqual(Misc.SUCCEED, converter.GetRanges(new List<string> { "FIC999" }));
            string converted;
            Assert.False(converter.Convert(parameter, out converted));
            parameter.dataType = Misc.FCDBCHR;
            Assert.False(converter.IsPercentage(parameter));
            Assert.Equal(Misc.SUCCEED, converter.GetRanges(new List<string> { "FIC100" }));
            parameter = new TuningParameterData { tagName = "FIC100", dataItemName = "SV", dataValue = "5%%", dataType = Misc.FCDBF32, rangeType = "3" };
            Assert.True(converter.IsPercentage(parameter));
            // "5%%" still counts as a percentage, yet Convert gives false because what precedes
            // the last percent sign does not parse as a number.
            Assert.False(converter.Convert(parameter, out converted));
        }
    }
}
