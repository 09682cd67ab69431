// Stand-in for the host SDK and host (namespace TMcraft): not the maker's code. It holds only the
// members that the two plug-in pages call, so that they build and run outside the host.
namespace TMcraft
{
    /// <summary>A toolbar page: the host hands it its API once the page is created.</summary>
    public interface ITMcraftToolbarEntry
    {
        void InitializeToolbar(TMcraftToolbarAPI toolbarAPI);
    }

    /// <summary>A flow node page: the host hands it its API, and asks it for script once it closes.</summary>
    public interface ITMcraftNodeEntry
    {
        void InitializeNode(TMcraftNodeAPI nodeAPI);

        void InscribeScript(ScriptWriteProvider scriptWriter);
    }

    /// <summary>The stand-in host: the one device, robot and text file folder that every API object shares.</summary>
    internal static class StandInHost
    {
        internal static readonly AuxiliaryAxesProvider AuxiliaryAxes = new AuxiliaryAxesProvider();
        internal static readonly RobotStatusProvider RobotStatus = new RobotStatusProvider();
        internal static readonly RobotJogProvider RobotJog = new RobotJogProvider(AuxiliaryAxes);
        internal static readonly TextFileProvider TextFiles = new TextFileProvider();
    }

    /// <summary>What a toolbar page may use of the host; a new object is connected to the stand-in host.</summary>
    public class TMcraftToolbarAPI
    {
        public AuxiliaryAxesProvider AuxiliaryAxesProvider { get; } = StandInHost.AuxiliaryAxes;
        public RobotStatusProvider RobotStatusProvider { get; } = StandInHost.RobotStatus;
        public RobotJogProvider RobotJogProvider { get; } = StandInHost.RobotJog;
        public TextFileProvider TextFileProvider { get; } = StandInHost.TextFiles;
    }

    /// <summary>What a node page may use of the host; a new object is connected to the stand-in host.</summary>
    public class TMcraftNodeAPI
    {
        public RobotStatusProvider RobotStatusProvider { get; } = StandInHost.RobotStatus;
        public TextFileProvider TextFileProvider { get; } = StandInHost.TextFiles;

        /// <summary>Ends the node as the host does: closes the window that hosts it.</summary>
        public void Close()
        {
            System.Windows.Application.Current?.MainWindow?.Close();
        }
    }

    /// <summary>Collects the script that a node inscribes, one line for each appended piece.</summary>
    public class ScriptWriteProvider
    {
        private readonly System.Text.StringBuilder script = new System.Text.StringBuilder();

        public uint AppendScript(string text)
        {
            script.Append(text).Append('\n');
            return 0;
        }

        public string GetScript()
        {
            return script.ToString();
        }
    }
}
