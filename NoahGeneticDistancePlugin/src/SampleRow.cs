/*
 * Holds one sample's marker values keyed by marker name and computes the share of them that are
 * FAIL, which decides whether the sample is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NoahGeneticDistancePlugin
{
    public class SampleRow
    {
        public string Name { get; set; }
        public int Row { get; set; }
        public double PercentFail { get; set; }
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

        public void CalculatePercentFail()
        {
            int failCount = this.Values.Values.Where(x => IsFail(x)).Count();
            // Example: 5 values with 1 FAIL give 0.2; with no values the result is 0 rather than a
            // division by zero.
            this.PercentFail = this.Values.Count > 0 ? (double)failCount / this.Values.Count : 0;
        }

        public static bool IsFail(string value)
        {
            return ("FAIL".Equals(value, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
