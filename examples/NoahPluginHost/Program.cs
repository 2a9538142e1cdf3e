using Dornebex.Noah.Desktop;
using System;
using System.Windows;

namespace NoahPluginHost
{
    /// <summary>
    /// Does the host's part for the genetic distance plug-in: installs it on the main window,
    /// opens the experiment tasks section, where the plug-in adds its button, and exits it on close.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            Application application = new Application();
            MainWindow window = new MainWindow() { Title = "NoahPluginHost" };

            NoahGeneticDistancePlugin.Main plugin = new NoahGeneticDistancePlugin.Main();
            plugin.Install(window);
            window.InstantiateSection<Dornebex.Noah.Desktop.Controls.ExperimentTasks.Section>();
            window.Closed += (sender, e) => plugin.Exit();

            application.Run(window);
        }
    }
}
