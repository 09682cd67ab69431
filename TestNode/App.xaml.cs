using Positioner_Node_Setup;
using System.Windows;

namespace TestNode
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
