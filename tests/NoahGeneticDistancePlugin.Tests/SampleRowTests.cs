/*
 * Checks SampleRow's fail share: exact FAIL values in any case over all markers, and zero for a
 * row without markers.
 */
using Xunit;

namespace NoahGeneticDistancePlugin.Tests
{
    public class SampleRowTests
    {
        [Fact]
        public void PercentFailCountsFailInAnyCaseOverAllMarkers()
        {
            SampleRow row = new SampleRow();
            row.Values.Add("M1", "FAIL");
            row.Values.Add("M2", "fail");
            row.Values.Add("M3", "A/G");
            row.Values.Add("M4", "");
            row.Values.Add("M5", "FAILED");
            row.CalculatePercentFail();
            // FAIL and fail match, FAILED and the empty value don't: 2 / 5 = 0.4.
            Assert.Equal(0.4, row.PercentFail, 10);

            SampleRow empty = new SampleRow();
            empty.CalculatePercentFail();
            Assert.Equal(0, empty.PercentFail);
        }
    }
}
