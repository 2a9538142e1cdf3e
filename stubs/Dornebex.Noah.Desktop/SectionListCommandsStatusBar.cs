// Plain stand-in for the desktop host: only the members that the plug-in calls.
using System.Windows.Controls;

namespace Dornebex.Noah.Desktop.SectionListCommandsStatusBar
{
    /// <summary>
    /// A section of the host's window.
    /// </summary>
    public interface ISection
    {
    }

    /// <summary>
    /// A section's list, with its row of command buttons on top.
    /// </summary>
    public class ListCommandsStatusBar : UserControl
    {
        public StackPanel topButtons = new StackPanel() { Orientation = Orientation.Horizontal };

        public ListCommandsStatusBar()
        {
            Content = topButtons;
        }
    }
}
