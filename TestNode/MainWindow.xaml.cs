using Positioner_Node_Setup;
using System.Windows;
using TMcraft;


namespace TestNode
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Must run first; it assigns gd_main, which is null until then.
            InitializeComponent();
            MainPage page = new MainPage();
            // Leaves the page as the grid's only child.
            this.gd_main.Children.Clear();
            this.gd_main.Children.Add(page);
            // The host's part once the node closes: collect the script that a passed Save prepared.
            Closing += (sender, e) =>
            {
                ScriptWriteProvider scriptWriter = new ScriptWriteProvider();
                page.InscribeScript(scriptWriter);
                MessageBox.Show(scriptWriter.GetScript(), "Inscribed script");
            };
        }
    }
}
