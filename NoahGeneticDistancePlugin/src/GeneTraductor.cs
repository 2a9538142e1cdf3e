/*
 * Holds one marker's name and a map from genotype text to its translation.
 */
using System.Collections.Generic;

namespace NoahGeneticDistancePlugin
{
    public class GeneTraductor
    {
        public string Mark { get; set; }
        public Dictionary<string, string> Value { get; private set; } = new Dictionary<string, string>();
    }
}
