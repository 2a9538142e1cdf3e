// Plain stand-in for the desktop host: only the members that the plug-in calls.
using System.Diagnostics;
using System.Windows;

namespace Dornebex.Noah.Desktop.Tools
{
    public static class NoahMessageBox
    {
        public static MessageBoxResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }
    }

    public static class ExcelUtilities
    {
        /// <summary>
        /// Opens the workbook with the program that the system has for it.
        /// </summary>
        public static void OpenExcelFile(string path)
        {
            Process.Start(path);
        }
    }
}
