// Stand-in for the host SDK and host (namespace TMcraft): not the maker's code. The robot arm and
// the host's text files, as far as the plug-in pages use them.
using System;
using System.IO;
using System.Linq;

namespace TMcraft
{
    /// <summary>The stand-in robot's pose, held in memory: the stand-in arm does not move.</summary>
    public class RobotStatusProvider
    {
        private readonly float[] poseByRobotBase = new float[6];
        private readonly float[] poseByJointAngle = new float[6];

        internal RobotStatusProvider()
        {
        }

        /// <summary>X, Y, Z, RX, RY, RZ of the tool in the robot base.</summary>
        public uint GetCurrentPoseByRobotBase(ref float[] pose)
        {
            pose = (float[])poseByRobotBase.Clone();
            return 0;
        }

        /// <summary>The six joint angles.</summary>
        public uint GetCurrentPoseByJointAngle(ref float[] angles)
        {
            angles = (float[])poseByJointAngle.Clone();
            return 0;
        }
    }

    /// <summary>
    /// The host's text files, kept as real files named as the host names them, in one folder of the
    /// user's local application data that every stand-in object and program shares.
    /// </summary>
    public class TextFileProvider
    {
        private readonly string folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TMcraft stand-in", "TextFiles");

        internal TextFileProvider()
        {
        }

        public uint GetTextFileList(ref string[] names)
        {
            names = Directory.Exists(folder)
                ? Directory.GetFiles(folder).Select(Path.GetFileName).ToArray()
                : new string[0];
            return 0;
        }

        /// <summary>Non-zero, and the content empty, when the file is missing.</summary>
        public uint ReadTextFile(string name, ref string content)
        {
            string path = Path.Combine(folder, name);
            if (!File.Exists(path))
            {
                content = "";
                return 1;
            }
            content = File.ReadAllText(path);
            return 0;
        }

        /// <summary>Writes the file, creating it when it is missing.</summary>
        public uint WriteTextFile(string name, string content)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), content);
            return 0;
        }

        /// <summary>Creates the file; non-zero, and nothing written, when it exists already.</summary>
        public uint NewTextFile(string name, string content)
        {
            if (File.Exists(Path.Combine(folder, name)))
            {
                return 1;
            }
            return WriteTextFile(name, content);
        }
    }
}
