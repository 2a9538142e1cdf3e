/*
 * Records a marker column's header, sheet index and whether FAIL appears.
 */
namespace NoahGeneticDistancePlugin
{
    public class SampleColumnInfo
    {
        public string Name { get; set; }
        public int Column { get; set; }
        public bool HasFails { get; set; }
    }
}
