using MVVM.Core;
using System.Windows.Input;

namespace MelteTia.ViewModels
{
    /// <summary>
    /// View model of the main window. MainWindow runs WindowSizeChanged with the window on every
    /// size change.
    /// </summary>
    public class MainViewModel
    {
        public ICommand WindowSizeChanged { get; set; } = new RelayCommand((object o) => { });
    }
}
