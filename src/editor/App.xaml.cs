using System.Windows;

namespace editor
{
    /// <summary>
    /// Starts the program: App.xaml opens MainWindow and holds the styles the shapes use.
    /// </summary>
    public partial class App : Application
    {
    }
}
