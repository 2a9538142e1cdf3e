// Plain stand-in for the desktop host: only the members that the plug-in calls.
using Dornebex.Noah.Desktop.SectionListCommandsStatusBar;
using System;
using System.Windows;

namespace Dornebex.Noah.Desktop
{
    /// <summary>
    /// What the host calls on each plug-in it loads.
    /// </summary>
    public interface INoahPlugin
    {
        bool Install(FrameworkElement owner);
        void Exit();
    }

    /// <summary>
    /// The host's window; it tells the plug-ins about each section it instantiates.
    /// </summary>
    public class MainWindow : Window
    {
        public event Action<object, ISection> InstantiateSectionFinished;

        /// <summary>
        /// Creates a section, shows it in the window and raises InstantiateSectionFinished.
        /// </summary>
        public T InstantiateSection<T>() where T : UIElement, ISection, new()
        {
            T section = new T();
            Content = section;
            InstantiateSectionFinished?.Invoke(this, section);
            return section;
        }
    }

    /// <summary>
    /// The signed-in user's state.
    /// </summary>
    public static class Global
    {
        public static Company Company { get; } = new Company();
        public static string UserCurrentDirectory { get; } = Environment.CurrentDirectory;
    }

    public class Company
    {
        /// <summary>
        /// The stand-in's company is none of the licensed ones.
        /// </summary>
        public Guid Id { get; } = Guid.Empty;
    }
}
