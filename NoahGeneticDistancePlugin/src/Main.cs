/*
 * Connects the plugin to the host window: Install keeps the MainWindow and subscribes to its
 * section-instantiated event. Each experiment tasks section created afterwards gets a new
 * GeneticDistanceTools bound to its genetic distance tab and installed.
 */
using Dornebex.Noah.Desktop;
using Dornebex.Noah.Desktop.SectionListCommandsStatusBar;
using Dornebex.Noah.Desktop.Tools;

namespace NoahGeneticDistancePlugin
{
    public class Main : INoahPlugin
    {
        MainWindow mainWindow;
        /// <summary>
        /// Refers only to the tools of the most recent section; earlier instances remain reachable
        /// through their button's click handler.
        /// </summary>
        GeneticDistanceTools geneticDistanceTools;

        /// <summary>
        /// Ventana principal de Noah ECM
        /// </summary>
        public MainWindow MainWindow
        {
            get { return mainWindow; }
            set { mainWindow = value; }
        }

        /// <summary>
        /// Llamado desde Noah cuando se inicia el plugin
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public bool Install(System.Windows.FrameworkElement owner)
        {
            // When the owner is not a MainWindow, false is returned without subscribing, so no
            // button is ever added.
            MainWindow mainWindow = owner as MainWindow;
            if (mainWindow != null)
            {
                this.MainWindow = mainWindow;

                mainWindow.InstantiateSectionFinished += MainWindow_InstantiateSectionFinished;

                return true;
            }
            else
                return false;
        }

        private void MainWindow_InstantiateSectionFinished(object sender, ISection section)
        {
            // Sections of any other type are ignored.
            Dornebex.Noah.Desktop.Controls.ExperimentTasks.Section sec = section as Dornebex.Noah.Desktop.Controls.ExperimentTasks.Section;
            if (sec != null)
            {
                geneticDistanceTools = new GeneticDistanceTools()
                {
                    Section = sec.tabGeneticDistance.Content as Dornebex.Noah.Desktop.Controls.ExperimentTasks.GeneticDistance.Section
                };
                geneticDistanceTools.Install();
            }
        }

        /// <summary>
        /// Llamado al salir de Noah
        /// </summary>
        public void Exit()
        {
        }
    }
}
