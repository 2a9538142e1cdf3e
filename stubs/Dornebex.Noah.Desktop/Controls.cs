// Plain stand-in for the desktop host: only the members that the plug-in calls.
using Dornebex.Noah.Desktop.SectionListCommandsStatusBar;
using System.Windows.Controls;

namespace Dornebex.Noah.Desktop.Controls.ExperimentTasks
{
    /// <summary>
    /// The experiment tasks section, with its genetic distance tab.
    /// </summary>
    public class Section : UserControl, ISection
    {
        public TabItem tabGeneticDistance = new TabItem() { Header = "GeneticDistance", Content = new GeneticDistance.Section() };

        public Section()
        {
            TabControl tabs = new TabControl();
            tabs.Items.Add(tabGeneticDistance);
            Content = tabs;
        }
    }
}

namespace Dornebex.Noah.Desktop.Controls.ExperimentTasks.GeneticDistance
{
    /// <summary>
    /// The genetic distance tab's content.
    /// </summary>
    public class Section : UserControl
    {
        public ListCommandsStatusBar ctrList = new ListCommandsStatusBar();

        public Section()
        {
            Content = ctrList;
        }
    }
}
