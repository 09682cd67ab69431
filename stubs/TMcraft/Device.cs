// Stand-in for the host SDK and host (namespace TMcraft): not the maker's code. A plain device with
// two auxiliary axes (J7, J8) held in memory, and the jog that moves them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TMcraft
{
    /// <summary>The two auxiliary axes J7 (axis 0) and J8 (axis 1).</summary>
    public class AuxiliaryAxesProvider
    {
        private const int AxisCount = 2;

        private readonly float[] angles = new float[AxisCount];
        private readonly float[] targets = new float[AxisCount];
        private readonly bool[] jogging = new bool[AxisCount];
        private int jogSpeed;
        private int[] jointLimits = { -90, 90, -360, 360 };
        private int speedLimit = 90;
        private readonly List<(float[] Pose, float[] AuxAngles)>[] calibrationPoints = { new(), new() };
        private float[] auxBase = new float[6];
        private float[] dh = new float[10];

        internal AuxiliaryAxesProvider()
        {
        }

        public uint GetAngle(ref float[] axisAngles)
        {
            axisAngles = (float[])angles.Clone();
            return 0;
        }

        /// <summary>One error code per axis; the stand-in device raises none.</summary>
        public uint GetErrorStatus(ref int[] errors)
        {
            errors = new int[AxisCount];
            return 0;
        }

        /// <summary>One operation status per axis; the stand-in device sets no error or warning bit.</summary>
        public uint GetOperationStatus(ref int[] statuses)
        {
            statuses = new int[AxisCount];
            return 0;
        }

        public uint GetVendorID(ref string[] ids)
        {
            ids = new[] { "stand-in", "stand-in" };
            return 0;
        }

        public uint GetDeviceSN(ref string[] serialNumbers)
        {
            serialNumbers = new[] { "J7", "J8" };
            return 0;
        }

        public uint GetManufactureDeviceName(ref string[] names)
        {
            names = new[] { "stand-in axis J7", "stand-in axis J8" };
            return 0;
        }

        public uint GetManufactureSWVersion(ref string[] versions)
        {
            versions = new[] { "0", "0" };
            return 0;
        }

        /// <summary>Per axis, true when its angle lies outside its limits.</summary>
        public uint CheckJointOverLimit(ref bool[] overLimit)
        {
            overLimit = new bool[AxisCount];
            for (int i = 0; i < AxisCount; i++)
            {
                overLimit[i] = angles[i] < jointLimits[2 * i] || angles[i] > jointLimits[2 * i + 1];
            }
            return 0;
        }

        /// <summary>{J7 lower, J7 upper, J8 lower, J8 upper}; non-zero, and nothing stored, when a lower limit is above its upper.</summary>
        public uint SetJointOverLimit(int[] limits)
        {
            if (limits[0] > limits[1] || limits[2] > limits[3])
            {
                return 1;
            }
            jointLimits = limits[..4];
            return 0;
        }

        /// <summary>Degrees per jog step at most; non-zero when not positive.</summary>
        public uint SetJointSpeedLimit(int speed)
        {
            if (speed <= 0)
            {
                return 1;
            }
            speedLimit = speed;
            return 0;
        }

        /// <summary>Sets where one axis jogs to, the other stays; non-zero for an unknown axis.</summary>
        public uint JogSingleAxis(int axis, float target, int speed)
        {
            if (axis < 0 || axis >= AxisCount)
            {
                return 1;
            }
            for (int i = 0; i < AxisCount; i++)
            {
                jogging[i] = i == axis;
            }
            targets[axis] = target;
            jogSpeed = speed;
            return 0;
        }

        /// <summary>Sets where each axis jogs to.</summary>
        public uint JogAllAxes(float[] axisTargets, int speed)
        {
            for (int i = 0; i < AxisCount; i++)
            {
                jogging[i] = true;
                targets[i] = axisTargets[i];
            }
            jogSpeed = speed;
            return 0;
        }

        /// <summary>One jog step: each jogging axis moves toward its target by the jog speed, capped by the speed limit.</summary>
        internal void StepJog()
        {
            float step = Math.Min(jogSpeed, speedLimit);
            for (int i = 0; i < AxisCount; i++)
            {
                if (jogging[i])
                {
                    angles[i] += Math.Clamp(targets[i] - angles[i], -step, step);
                }
            }
        }

        internal void StopJog()
        {
            Array.Clear(jogging);
        }

        public uint ResetCalibration()
        {
            foreach (var points in calibrationPoints)
            {
                points.Clear();
            }
            return 0;
        }

        /// <summary>Keeps one point for an axis: the robot base pose and the axes' angles; the stand-in calibration does not use the rotation.</summary>
        public uint AddCalibrationPos(int axis, float[] pose, float[] rotation, float[] auxAngles)
        {
            if (axis < 0 || axis >= AxisCount)
            {
                return 1;
            }
            calibrationPoints[axis].Add(((float[])pose.Clone(), (float[])auxAngles.Clone()));
            return 0;
        }

        /// <summary>
        /// Non-zero when no point was added since the reset. Else the base (6) is the mean pose of all
        /// points, each axis's score is 20 for each of its points (100 for five), and its DH values
        /// (theta, alpha, a, d at 0-3 for J7 and 5-8 for J8) are the mean of its angle, of its
        /// points' RX from the base, of their distance from the base in XY, and of their height above it.
        /// </summary>
        public uint StartCalibration(ref float[] calibratedBase, ref float[] scores, ref float[] calibratedDH)
        {
            var all = calibrationPoints.SelectMany(points => points).ToList();
            if (all.Count == 0)
            {
                return 1;
            }
            float[] mean = Enumerable.Range(0, 6).Select(j => all.Average(p => p.Pose[j])).ToArray();
            calibratedBase = mean;
            scores = new float[AxisCount];
            calibratedDH = new float[10];
            for (int axis = 0; axis < AxisCount; axis++)
            {
                var points = calibrationPoints[axis];
                if (points.Count == 0)
                {
                    continue;
                }
                scores[axis] = 20f * points.Count;
                calibratedDH[5 * axis] = points.Average(p => p.AuxAngles[axis]);
                calibratedDH[5 * axis + 1] = points.Average(p => p.Pose[3] - mean[3]);
                calibratedDH[5 * axis + 2] = points.Average(p => MathF.Sqrt(MathF.Pow(p.Pose[0] - mean[0], 2) + MathF.Pow(p.Pose[1] - mean[1], 2)));
                calibratedDH[5 * axis + 3] = points.Average(p => p.Pose[2] - mean[2]);
            }
            return 0;
        }

        public uint SetCurrentAuxBase(float[] calibratedBase)
        {
            auxBase = (float[])calibratedBase.Clone();
            return 0;
        }

        public uint SetDH(float[] calibratedDH)
        {
            dh = (float[])calibratedDH.Clone();
            return 0;
        }
    }

    /// <summary>The jog of the auxiliary axes: it moves them only while the play key is held.</summary>
    public class RobotJogProvider
    {
        private readonly AuxiliaryAxesProvider device;
        private bool playKeyHeld;

        internal RobotJogProvider(AuxiliaryAxesProvider device)
        {
            this.device = device;
        }

        public uint HoldPlayKeyToRun(bool hold)
        {
            playKeyHeld = hold;
            return 0;
        }

        /// <summary>One step of each jogging axis; non-zero, and no move, while the play key is not held.</summary>
        public uint KeepJogging()
        {
            if (!playKeyHeld)
            {
                return 1;
            }
            device.StepJog();
            return 0;
        }

        public uint StopJog()
        {
            device.StopJog();
            return 0;
        }
    }
}
