using Positioner_Node;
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
