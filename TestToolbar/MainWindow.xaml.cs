using AUX_Toolbar;
using System.Windows;
using TMcraft;

namespace TestToolbar
{
    /// <summary>
    /// Hosts the toolbar page outside the host, doing the host's part: it hands the page an API.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Must run first; it assigns gd_main, which is null until then.
            InitializeComponent();
            MainPage page = new MainPage();
            page.InitializeToolbar(new TMcraftToolbarAPI());
            this.gd_main.Children.Add(page);
        }
    }
}
