using System.Windows;
using MelteTia.Models;

namespace MelteTia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Recording stops first, which closes the record file, then the port is closed.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (TerminalCore.Instance.EnRecord)
            {
                TerminalCore.Instance.EnRecord = false;
            }
            TerminalCore.Instance.ClosePort();
        }
    }
}
