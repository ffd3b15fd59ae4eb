using System.Collections.Generic;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Xunit;

namespace SetAllParameter.Tests
{
    /// <summary>
    /// FIC100 on FCS0101 of the sample: SL -50, SH 200, MSL 10, MSH 110.
    /// </summary>
    public class PercentageConverterTests
    {
        [Theory]
        [InlineData("3", "75")]
        [InlineData("7", "60")]
        [InlineData("8,9", "125")]
        [InlineData("10,81", "50")]
        public void PercentageIsConvertedWithTheRangeOfItsTag(string rangeType, string actualValue)
        {
            PercentageConverter converter = new PercentageConverter();
            converter.Initialize(Sample.VpProject, "FCS0101");
            TuningParameterData parameter = new TuningParameterData { tagName = "FIC100", dataItemName = "SV", dataValue = "50%", dataType = Misc.FCDBF32, rangeType = rangeType };

            Assert.Equal(Misc.SUCCEED, converter.GetRanges(new List<string> { "FIC100" }));
            Assert.True(converter.IsPercentage(parameter));
            string converted;
            Assert.True(converter.Convert(parameter, out converted));
            Assert.Equal(actualValue, converted);
        }

        [Fact]
        public void PercentageIsNotConvertedForACharacterItemOrATagWithoutRange()
        {
            PercentageConverter converter = new PercentageConverter();
            converter.Initialize(Sample.VpProject, "FCS0101");
            TuningParameterData parameter = new TuningParameterData { tagName = "FIC999", dataItemName = "SV", dataValue = "50%", dataType = Misc.FCDBF32, rangeType = "3" };

            Assert.NotEqual(Misc.SUCCEED, converter.GetRanges(new List<string> { "FIC999" }));
            string converted;
            Assert.False(converter.Convert(parameter, out converted));
            parameter.dataType = Misc.FCDBCHR;
            Assert.False(converter.IsPercentage(parameter));
        }
    }
}
