/*
 * Checks that DataItemInfoComparer compares items that have no tag name, and that a null tag name
 * differs from a set one even when the APM paths match.
 */
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.SetAllParameterLib;
using Welbetor.IA.iPCS.CENTUMVP.ENG.TP.SetAllParameter.Wrapper.SetAllParameterWrapper;
using Xunit;

namespace SetAllParameter.Tests
{
    public class DataItemInfoComparerTests
    {
        [Fact]
        public void ItemsWithoutATagNameAreCompared()
        {
            DataItemInfoComparer comparer = new DataItemInfoComparer();

            Assert.True(comparer.Equals(new DataItemInfo { apmPath = @"\Area1\FIC100" }, new DataItemInfo { apmPath = @"\Area1\FIC100" }));
            Assert.False(comparer.Equals(new DataItemInfo { apmPath = @"\Area1\FIC100" }, new DataItemInfo { tagName = "FIC100", apmPath = @"\Area1\FIC100" }));
        }
    }
}
