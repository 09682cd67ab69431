/*
 * Drives a two-axis auxiliary positioner (J7 and J8) from a toolbar page: it jogs the axes,
 * records robot poses for a positioner calibration, runs that calibration, and stores the joint
 * limits, speed limit and calibration result in one JSON text file. A 200 ms timer polls the axis
 * angles and robot pose into shared arrays and keeps a jog alive while a jog button is held. A 1 s
 * timer refreshes the status view. The record, calibrate and save handlers read those shared
 * arrays and the limits that ReadTable copies out of the text boxes. On load, ReadfromFile fills
 * the limit boxes from the file before ReadTable copies them into iJointLimit, so jog targets and
 * input clamping use the stored limits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Text.Json;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using System.Windows.Threading;
using TMcraft;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AUX_Toolbar
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : ITMcraftToolbarEntry
    {
        /// <summary>
        /// Starts as a local instance; InitializeToolbar replaces it with the one the host passes
        /// in. Every method that uses it first checks it and the provider it needs for null.
        /// </summary>
        private TMcraftToolbarAPI ToolbarUI = new TMcraftToolbarAPI();
        /// <summary>
        /// intSelectedJoint picks the axis for single-axis jogging (set by the J7/J8 radio
        /// buttons). intSelectedJointCalibration picks which five calibration slots are shown and
        /// recorded (set from comboBoxJointSelection).
        /// </summary>
        private int intSelectedJoint = 0, intSelectedJointCalibration = 0;
        //0 = J7, 1 = J8

        private int[] intAUXError = new int[2];
        /// <summary>
        /// Refilled through ref by the provider on each status refresh, so the array length the
        /// provider returns decides how many axes UpdateAUXStatus reports.
        /// </summary>
        private int[] intAUXStatus = new int[2];
        /// <summary>
        /// The 12-element copies hold the six robot values in 0–5 and the J7/J8 angles in 6–7.
        /// Elements 8–11 are never written and stay zero.
        /// </summary>
        private float[] fCurrentRobotPosition_6x1 = new float[6], fCurrentRobotPosition_12x1 = new float[12];
        private float[] fCurrentRobotJointPosition_6x1 = new float[6], fCurrentRobotJointPosition_12x1 = new float[12];
        private float[] fTargetRobotPosition = new float[8];
        private float[] fCurrentAUXPosition = new float[2];
        private float[] fCurrentAUXBase = new float[6];
        private DispatcherTimer _timer = new DispatcherTimer();
        private DispatcherTimer _statusTimer = new DispatcherTimer();
        private DispatcherTimer _autoCloseTimer = new DispatcherTimer();
        private float fSpeed = 0.0f;
        private Boolean bMoveFlag = false, bMoveFlag_Last = false;
        private uint uCMDFeedback = 0;

        /// <summary>
        /// Target angles for JogAllAxes. The Operating tab fills both from its text boxes; the
        /// calibration point combo box overwrites only the selected joint's element and leaves the
        /// other one unchanged.
        /// </summary>
        private float[] fAUXPosition = new float[2] {0,0};
        private float[] fcalibratedScore = new float[6];
        private float[] fcalibratedDH = new float[10];
        private string strTemp = "";
        private int[] iJointLimit = new int[4];  // {J7L, J7U, J8L, J8U} = {-90, 90, -360, 360}
        private int AUXSpeedLimit = 0;
        private string strFileName = "Positioner_Cal";
        private bool bIsBusy = false; // Tracks the busy state

        /// <summary>
        /// Slots 0–4 hold J7's P1–P5 and slots 10–14 hold J8's P1–P5. The offset of 10 is repeated
        /// in UpdateCalibration, buttonRecord_Click and StartCalibration.
        /// </summary>
        private CalibrateArray[] CalibratedArray = new CalibrateArray[20]; //P1-P5 for Position2/J7 & Position1/J8
        public MainPage()
        {
            InitializeArray();
            InitializeComponent();
            InitializeTimer();
        }

        private void InitializeArray()
        {
            for (int i = 0; i < CalibratedArray.Length; i++)
            {
                CalibratedArray[i] = new CalibrateArray();
            }
        }

        

        /// <summary>
        /// Shows one message at a time by polling bIsBusy every 100 ms. All continuations run on
        /// the dispatcher thread, so the first waiter to see the flag cleared sets it again and the
        /// other waiters keep looping. Waiting messages are not shown in the order they were
        /// requested; the order depends on whose delay ends first. The popup closes and the flag
        /// clears when _autoCloseTimer fires.
        /// </summary>
        private async void ShowWarningPopup(string strInput)
        {

            while (bIsBusy)
            {
                await Task.Delay(100); // Wait briefly before checking again
            }
               
            // Set busy state
            bIsBusy = true;
            // Show the popup
            WarningText.Text = strInput;
            WarningPopup.IsOpen = true;

            // Automatically close after 2 seconds
            _autoCloseTimer.Start();
        }

        /// <summary>
        /// Replaces the DispatcherTimer instances created by the field initializers. Only the 200
        /// ms poll and the 1 s status timer start here; the 2 s popup timer starts from
        /// ShowWarningPopup each time a message is shown.
        /// </summary>
        private void InitializeTimer()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(200); // Set the interval
            _timer.Tick += Timer_Tick;        // Attach the event handler
            _timer.Start();                  // Start the timer

            _statusTimer = new DispatcherTimer();
            _statusTimer.Interval = TimeSpan.FromMilliseconds(1000); // Set the interval
            _statusTimer.Tick += StatusTimer_Tick;
            _statusTimer.Start();

            // Initialize timer
            _autoCloseTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2) // Auto-close after 2 seconds
            };
            _autoCloseTimer.Tick += AutoCloseTimer_Tick;
        }

        /// <summary>
        /// Stops itself first so each popup gets a single 2 s close. Clearing bIsBusy lets the next
        /// waiting ShowWarningPopup call take the popup.
        /// </summary>
        private void AutoCloseTimer_Tick(object sender, EventArgs e)
        {
            _autoCloseTimer.Stop();
            WarningPopup.IsOpen = false; // Close the popup
            bIsBusy = false; // Reset busy state
        }

        /// <summary>
        /// Runs every 200 ms on the UI thread. It reads the J7/J8 angles and the robot pose and
        /// joint angles, and merges them into the 12-element arrays that buttonRecord_Click formats
        /// later. Any exception goes to the debug text block, so one failed read does not stop
        /// later ticks.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {

            if (ToolbarUI == null || ToolbarUI.AuxiliaryAxesProvider == null)
                return;
            try
            {
                ToolbarUI.AuxiliaryAxesProvider.GetAngle(ref fCurrentAUXPosition);
                if (fCurrentAUXPosition == null)
                    return;
                LabelJ7.Content = fCurrentAUXPosition[0].ToString("0.0");
                LabelJ8.Content = fCurrentAUXPosition[1].ToString("0.0");

                ToolbarUI.RobotStatusProvider.GetCurrentPoseByRobotBase(ref fCurrentRobotPosition_6x1);
                ToolbarUI.RobotStatusProvider.GetCurrentPoseByJointAngle(ref fCurrentRobotJointPosition_6x1);

                Array.Copy(fCurrentRobotPosition_6x1, fCurrentRobotPosition_12x1, 6);
                Array.Copy(fCurrentRobotJointPosition_6x1, fCurrentRobotJointPosition_12x1, 6);

                fCurrentRobotPosition_12x1[6] = fCurrentAUXPosition[0];
                fCurrentRobotPosition_12x1[7] = fCurrentAUXPosition[1];
                fCurrentRobotJointPosition_12x1[6] = fCurrentAUXPosition[0];
                fCurrentRobotJointPosition_12x1[7] = fCurrentAUXPosition[1];

                labelCurrentPosition.Text = "[ " + fCurrentRobotPosition_12x1[0].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[1].ToString("0.0") + ", " +
                    fCurrentRobotPosition_12x1[2].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[3].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[4].ToString("0.0") + ", " +
                    fCurrentRobotPosition_12x1[5].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[6].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[7].ToString("0.0") + " ]";

                // Detects edges of bMoveFlag between ticks. When a jog handler sets the flag, the
                // next tick holds the play key. When JogEnd clears it, the next tick releases the
                // key and stops the jog. For example, a press held across three ticks gives one
                // HoldPlayKeyToRun(true), then KeepJogging on each of those ticks, then one
                // release and StopJog on the tick after the button is let go.
                if (bMoveFlag && !bMoveFlag_Last)
                {
                    ToolbarUI.RobotJogProvider.HoldPlayKeyToRun(true);
                }
                else if (!bMoveFlag && bMoveFlag_Last)
                {
                    ToolbarUI.RobotJogProvider.HoldPlayKeyToRun(false);
                    ToolbarUI.RobotJogProvider.StopJog();
                }

                if (bMoveFlag)
                {
                    ToolbarUI.RobotJogProvider.KeepJogging();
                }

                // Saving the flag last makes each edge fire only once, on the first tick that sees
                // the change.
                bMoveFlag_Last = bMoveFlag;
            }
            catch (Exception ex)
            {
                textBlockDebug.Text = ex.Message;
            }

        }

        /// <summary>
        /// Polls the status only while the Setting tab is selected. It reads vendor, serial, name,
        /// version, error and limit flags once a second.
        /// </summary>
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            if (TabSETTING.IsSelected)
            {
                UpdateAUXStatus();
            }
        }

        /// <summary>
        /// The host calls this to hand over its API object. Until then the local instance is used,
        /// and the null checks on its providers decide whether any call goes out.
        /// </summary>
        public void InitializeToolbar(TMcraftToolbarAPI _toolbarUI)
        {
            ToolbarUI = _toolbarUI;
        }

        /// <summary>
        /// int.Parse throws on empty or non-integer text. buttonSave_Click catches it and stops Save
        /// before anything is sent or written. Order in iJointLimit: J7 lower, J7 upper, J8 lower,
        /// J8 upper.
        /// </summary>
        private void ReadTable()
        {
            // Each parse runs in order, so a bad value leaves the earlier elements already updated
            // and the later ones unchanged.
            iJointLimit[0] = int.Parse(textBox_J7_Lowerlimit.Text);
            iJointLimit[1] = int.Parse(textBox_J7_Upperlimit.Text);
            iJointLimit[2] = int.Parse(textBox_J8_Lowerlimit.Text);
            iJointLimit[3] = int.Parse(textBox_J8_Upperlimit.Text);
            AUXSpeedLimit = int.Parse(textBox_AUXSpeedlimit.Text);

        }
        /// <summary>
        /// Sends the joint limits and then the speed limit. A nonzero return from either call shows
        /// a warning, but the second call is still made. buttonSave_Click and buttonCalibrate_Click
        /// both call it after their own steps.
        /// </summary>
        private void WriteToRobot()
        {
            uint uFeedback = 0;
            try
            {
                if (ToolbarUI == null || ToolbarUI.AuxiliaryAxesProvider == null)
                    return;
                uFeedback = ToolbarUI.AuxiliaryAxesProvider.SetJointOverLimit(iJointLimit);
                if (uFeedback != 0)
                {
                    ShowWarningPopup("Joint limits are invalid or no AUX attached");
                }
                uFeedback = ToolbarUI.AuxiliaryAxesProvider.SetJointSpeedLimit(AUXSpeedLimit);
                if (uFeedback != 0)
                {
                    ShowWarningPopup("Speed limit is invalid or no AUX attached");
                }

            }
            catch (Exception ex)
            {
                textBlockDebug_Status.Text = ex.Message;
            }

        }

        /// <summary>
        /// Fills the Setting tab. Each device-info getter writes into a fresh two-element array,
        /// and the strings are joined with a trailing ", ", for example "A, B, ". Each axis gets a
        /// state word from its operation status and an error shown in hex. J7's limit boxes turn
        /// red when the provider flags the limit, and J8's boxes too when two flags come back.
        /// Exceptions go to textBlockDebug, not the status text block.
        /// </summary>
        public void UpdateAUXStatus()
        {
            string strTempError = "", strTempStatus = "";
            string[] strArrayTemp = new string[2];

            if (ToolbarUI == null || ToolbarUI.AuxiliaryAxesProvider == null)
                return;
            try
            {

                ToolbarUI.AuxiliaryAxesProvider.GetErrorStatus(ref intAUXError);
                ToolbarUI.AuxiliaryAxesProvider.GetOperationStatus(ref intAUXStatus);

                // strTemp is the shared field, so this overwrites whatever text it held from a
                // calibration summary.
                strTemp = "";
                ToolbarUI.AuxiliaryAxesProvider.GetVendorID(ref strArrayTemp);
                for (int i = 0; i < strArrayTemp.Length; i++)
                {
                    strTemp = strTemp + strArrayTemp[i] + ", ";
                }
                labelAUXVenderID.Text = strTemp;

                strTemp = "";
                // A new array before each getter means a getter that fills fewer entries leaves
                // nulls, which join as empty text, rather than the previous getter's strings.
                strArrayTemp = new string[2];
                ToolbarUI.AuxiliaryAxesProvider.GetDeviceSN(ref strArrayTemp);
                for (int i = 0; i < strArrayTemp.Length; i++)
                {
                    strTemp = strTemp + strArrayTemp[i] + ", ";
                }
                labelAUXDeviceSN.Text = strTemp;

                strTemp = "";
                strArrayTemp = new string[2];
                ToolbarUI.AuxiliaryAxesProvider.GetManufactureDeviceName(ref strArrayTemp);
                for (int i = 0; i < strArrayTemp.Length; i++)
                {
                    strTemp = strTemp + strArrayTemp[i] + ", ";
                }
                labelAUXDeviceName.Text = strTemp;

                strTemp = "";
                strArrayTemp = new string[2];
                ToolbarUI.AuxiliaryAxesProvider.GetManufactureSWVersion(ref strArrayTemp);
                for (int i = 0; i < strArrayTemp.Length; i++)
                {
                    strTemp = strTemp + strArrayTemp[i] + ", ";
                }
                labelAUXSoftwareVersion.Text = strTemp;

                strTempError = "";
                strTempStatus = "";
                if (intAUXStatus != null && intAUXStatus.Length > 0)
                {
                    // Either mask bit (value 8 or 64) in an axis status word gives "Error or
                    // Warning"; any other value shows "Running".
                    if ((intAUXStatus[0] & 8) != 0 || (intAUXStatus[0] & 64) != 0)
                    {
                        strTempStatus = "Error or Warning";
                    }
                    else
                    {
                        strTempStatus = "Running";
                    }

                    if (intAUXError[0] == 0)
                    {
                        strTempError = "No Error";
                    }
                    else
                    {
                        // The error code is shown in upper-case hex, for example 255 becomes "FF".
                        strTempError = intAUXError[0].ToString("X");
                    }

                    if (intAUXStatus.Length > 1)
                    {
                        strTempStatus += ", ";
                        strTempError += ", ";
                        if ((intAUXStatus[1] & 8) != 0 || (intAUXStatus[1] & 64) != 0)
                        {
                            strTempStatus += "Error or Warning";
                        }
                        else
                        {
                            strTempStatus += "Running";
                        }

                        if (intAUXError[1] == 0)
                        {
                            strTempError += "No Error";
                        }
                        else
                        {
                            strTempError += intAUXError[1].ToString("X");
                        }
                    }

                    labelAUXStatus.Text = strTempStatus;
                    labelAUXError.Text = strTempError;
                }
                // The provider may replace this array. A length of 1 colours only J7's boxes, a
                // length of 2 colours J7 and J8, and any other length leaves the colours as they
                // are.
                bool[] bJointLimit = new bool[1];
                ToolbarUI.AuxiliaryAxesProvider.CheckJointOverLimit(ref bJointLimit);
                if (bJointLimit.Length == 1)
                {
                    if (bJointLimit[0] == true)
                    {
                        textBox_J7_Lowerlimit.Background = new SolidColorBrush(Colors.Red);
                        textBox_J7_Upperlimit.Background = new SolidColorBrush(Colors.Red);
                    }
                    else
                    {
                        textBox_J7_Lowerlimit.Background = new SolidColorBrush(Colors.White);
                        textBox_J7_Upperlimit.Background = new SolidColorBrush(Colors.White);
                    }
                }
                else if (bJointLimit.Length == 2)
                {
                    if (bJointLimit[0] == true)
                    {
                        textBox_J7_Lowerlimit.Background = new SolidColorBrush(Colors.Red);
                        textBox_J7_Upperlimit.Background = new SolidColorBrush(Colors.Red);
                    }
                    else
                    {
                        textBox_J7_Lowerlimit.Background = new SolidColorBrush(Colors.White);
                        textBox_J7_Upperlimit.Background = new SolidColorBrush(Colors.White);
                    }
                    if (bJointLimit[1] == true)
                    {
                        textBox_J8_Lowerlimit.Background = new SolidColorBrush(Colors.Red);
                        textBox_J8_Upperlimit.Background = new SolidColorBrush(Colors.Red);
                    }
                    else
                    {
                        textBox_J8_Lowerlimit.Background = new SolidColorBrush(Colors.White);
                        textBox_J8_Upperlimit.Background = new SolidColorBrush(Colors.White);
                    }
                }
                // Cleared only after every read succeeded, so a message from a failed save stays
                // until a full refresh succeeds.
                textBlockDebug_Status.Text = "";
            }
            catch (Exception ex)
            {
                textBlockDebug.Text = ex.Message;
            }
        }

        /// <summary>
        /// The order is needed: the calibration point list is built, the file values are written
        /// into the limit text boxes, and ReadTable then copies those boxes into iJointLimit. Jog
        /// targets and the text box clamps read iJointLimit. An exception from any step is shown in
        /// a message box.
        /// </summary>
        private void UserControl_Loaded(object sender, EventArgs e)
        {
            // the robot object could be null before the TMflow is not connected
            try
            {
                if (ToolbarUI == null || ToolbarUI.RobotStatusProvider == null)
                {
                    ShowWarningPopup("No Connection with TMflow");
                }
                else
                {
                    
                }

                UpdateComboBoxCalibrationPoint();

                ReadfromFile();
                ReadTable();
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void RadioButtonJ7_Checked(object sender, RoutedEventArgs e)
        {
            intSelectedJoint = 0;
        }

        private void RadioButtonJ8_Checked(object sender, RoutedEventArgs e)
        {
            intSelectedJoint = 1;
        }

        /// <summary>
        /// Index 0 gives speed 15 and index 1 gives speed 1. Until the selection first changes,
        /// fSpeed stays 0.0 and the jog calls send speed 0.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (comboBoxSpeed.SelectedIndex)
            {
                case 0:
                    fSpeed = 15;
                    break;
                case 1:
                    fSpeed = 1;
                    break;
            }
        }

        /// <summary>
        /// Jogs the selected axis toward its upper limit (iJointLimit[1] for J7, [3] for J8). The
        /// motion lasts only while bMoveFlag keeps Timer_Tick calling KeepJogging.
        /// </summary>
        private void JogFWD()
        {
            if (ToolbarUI == null || ToolbarUI.AuxiliaryAxesProvider == null)
                return;

            float fJogTarget = 0;
            switch (intSelectedJoint)
            {
                case 0:
                    fJogTarget = iJointLimit[1];
                    break;
                case 1:
                    fJogTarget = iJointLimit[3];
                    break;
            }

            // The float speed is truncated to int, which makes no difference for the two values
            // the speed combo box sets.
            uCMDFeedback = ToolbarUI.AuxiliaryAxesProvider.JogSingleAxis(intSelectedJoint, fJogTarget, (int)fSpeed);
            bMoveFlag = true;
        }

        /// <summary>
        /// Mirror of JogFWD, aimed at the lower limit (iJointLimit[0] for J7, [2] for J8).
        /// </summary>
        private void JogBWD()
        {
            if (ToolbarUI == null || ToolbarUI.AuxiliaryAxesProvider == null)
                return;

            float fJogTarget = 0;
            switch (intSelectedJoint)
            {
                case 0:
                    fJogTarget = iJointLimit[0];
                    break;
                case 1:
                    fJogTarget = iJointLimit[2];
                    break;
            }

            uCMDFeedback = ToolbarUI.AuxiliaryAxesProvider.JogSingleAxis(intSelectedJoint, fJogTarget, (int)fSpeed);
            bMoveFlag = true;
        }

        /// <summary>
        /// Only clears the flag. The release and StopJog happen on the next Timer_Tick, up to 200
        /// ms later.
        /// </summary>
        private void JogEnd()
        {
            bMoveFlag = false;
        }

        /// <summary>
        /// Moves both axes to fAUXPosition together. On the Operating tab the two text boxes are
        /// parsed first; a failed TryParse writes 0 into that element. On the Calibration tab the
        /// values set by comboBoxCalibrationPoint_SelectionChanged are used unchanged.
        /// </summary>
        private void JogToTarget()
        {
            
            if (ToolbarUI == null || ToolbarUI.AuxiliaryAxesProvider == null)
                return;

            if (TabOPERATING.IsSelected)
            {
                float.TryParse(TextBoxJ7.Text, out fAUXPosition[0]);
                float.TryParse(TextBoxJ8.Text, out fAUXPosition[1]);
            }
            else if (TabCALIBRATION.IsSelected)
            {

            }

            uCMDFeedback = ToolbarUI.AuxiliaryAxesProvider.JogAllAxes(fAUXPosition, (int)fSpeed);
            bMoveFlag = true;
        }

        // Event handler for MouseDown event
        private void imageMinus_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Delegate to shared method
            JogBWD();
        }
        /// <summary>
        /// Press and release are wired separately for mouse and touch. Each down event starts a jog
        /// and each up event calls JogEnd, so motion lasts only while the image is held.
        /// </summary>
        private void imagePlus_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Delegate to shared method
            JogFWD();
        }

        private void imagePlay_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Delegate to shared method
            JogToTarget();
        }

        // Event handler for MouseUp event
        private void imageMinus_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Delegate to shared method
            JogEnd();
        }

        private void imagePlus_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Delegate to shared method
            JogEnd();
        }
        private void imagePlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Delegate to shared method
            JogEnd();
        }

        // Touch event handler for TouchUp event
        private void imageMinus_PreviewTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Delegate to shared method
            JogEnd();
        }

        private void imagePlus_PreviewTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Delegate to shared method
            JogEnd();
        }

        private void imagePlus_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            JogFWD();
        }

        private void imageMinus_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            JogBWD();
        }

        private void imagePlay_PreviewTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Delegate to shared method
            JogEnd();
        }

        private void imagePlay_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            JogToTarget();
        }


        private void imagePlayCalibrate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Delegate to shared method
            JogToTarget();
        }

        private void imagePlayCalibrate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Delegate to shared method
            JogEnd();
        }
        private void imagePlayCalibrate_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // Delegate to shared method
            JogEnd();
        }

        private void imagePlayCalibrate_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            JogToTarget();
        }

        /// <summary>
        /// Filters each typed fragment, not the whole resulting text, so characters are accepted
        /// one at a time. For example "1", "-" and "." pass and "a" is rejected. A second "-" or
        /// "." still passes the filter; the delayed TextChanged check handles the result.
        /// </summary>
        private void TextBoxJ7_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsValidInput(e.Text);
        }
        private void TextBoxJ7_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void TextBoxJ8_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsValidInput(e.Text);
        }
     
        private bool IsValidInput(string text)
        {
            // Matches an optional leading minus, digits, an optional dot and digits. The empty
            // string also matches.
            return Regex.IsMatch(text, @"^-?[0-9]*\.?[0-9]*$");
        }

        private void TextBoxJ8_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Each text change starts its own 1 s delayed check. After the delay the current text is
        /// clamped to J7's limits in iJointLimit, and text that does not parse becomes "0.0". For
        /// example, with limits -90..90, typing 120 becomes "90" one second later. That assignment
        /// starts another check, which finds 90 in range and leaves it.
        /// </summary>
        private async void TextBoxJ7_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(1000);

            if (float.TryParse(TextBoxJ7.Text, out float value))
            {
                if (value > iJointLimit[1])
                {
                    TextBoxJ7.Text = iJointLimit[1].ToString();
                }
                else if (value < iJointLimit[0])
                {
                    TextBoxJ7.Text = iJointLimit[0].ToString();
                }
            }
            else
            {
                // Also applies to a lone "-" or "." left in the box when the delay ends.
                TextBoxJ7.Text = "0.0";
            }
        }

        /// <summary>
        /// Same delayed clamp as for J7, using J8's limits (iJointLimit[2] and [3]).
        /// </summary>
        private async void TextBoxJ8_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Delay(1000);

            if (float.TryParse(TextBoxJ8.Text, out float value))
            {
                if (value > iJointLimit[3])
                {
                    TextBoxJ8.Text = iJointLimit[3].ToString();
                }
                else if (value < iJointLimit[2])
                {
                    TextBoxJ8.Text = iJointLimit[2].ToString();
                }
            }
            else
            {
                TextBoxJ8.Text = "0.0";
            }

        }
       

        /// <summary>
        /// Rebuilding the point list first sets intSelectedJointCalibration, and UpdateCalibration
        /// then reads that value to choose which slot range to show.
        /// </summary>
        private void comboBoxJointSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateComboBoxCalibrationPoint();
            UpdateCalibration();
        }

        /// <summary>
        /// Guards against a null comboBoxCalibrationPoint, which a selection change on
        /// comboBoxJointSelection can meet before that field is set. The labels list the preset
        /// angles that comboBoxCalibrationPoint_SelectionChanged assigns: J7 steps by 30 around 0,
        /// J8 by 72 from 0 to 288.
        /// </summary>
        private void UpdateComboBoxCalibrationPoint()
        {
            if (comboBoxCalibrationPoint == null)
                return;

            // Clearing the items clears the selection. The handler then sees index -1 and changes
            // nothing until SelectedIndex is set to 0 below.
            comboBoxCalibrationPoint.Items.Clear();

            switch (comboBoxJointSelection.SelectedIndex)
            {
                case 0:
                    intSelectedJointCalibration = 0;
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P1 (0)" });
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P2 (+30)" });
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P3 (+60)" });
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P4 (-30)" });
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P5 (-60)" });
                    // Setting index 0 raises comboBoxCalibrationPoint_SelectionChanged, which
                    // checks P1 and sets that joint's target to 0.
                    comboBoxCalibrationPoint.SelectedIndex = 0;
                    break;
                case 1:
                    intSelectedJointCalibration = 1;
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P1 (0)" });
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P2 (+72)" });
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P3 (+144)" });
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P4 (+216)" });
                    comboBoxCalibrationPoint.Items.Add(new ComboBoxItem { Content = "P5 (+288)" });
                    comboBoxCalibrationPoint.SelectedIndex = 0;
                    break;
                default:
                    // Handle unexpected selection index
                    break;
            }
        }

        /// <summary>
        /// Shows the "CALIBRATED"/"UNCALIBRATED" text of the five slots for the selected joint:
        /// slots 0–4 for J7 and 10–14 for J8. Any other value of intSelectedJointCalibration keeps
        /// offset 0.
        /// </summary>
        private void UpdateCalibration()
        {
            int iSlotOffset = 0;
            if (intSelectedJointCalibration == 0)
            {
                iSlotOffset = 0;
            }
            else if (intSelectedJointCalibration == 1)
            {
                iSlotOffset = 10;
            }
            
            labelCalibratedStatusP1.Content = CalibratedArray[0+iSlotOffset].Calibrated;
            labelCalibratedStatusP2.Content = CalibratedArray[1+iSlotOffset].Calibrated;
            labelCalibratedStatusP3.Content = CalibratedArray[2+iSlotOffset].Calibrated;
            labelCalibratedStatusP4.Content = CalibratedArray[3+iSlotOffset].Calibrated;
            labelCalibratedStatusP5.Content = CalibratedArray[4+iSlotOffset].Calibrated;
        }

        /// <summary>
        /// Stores the latest polled robot pose and the two axis angles into the slot of each
        /// checked P radio button and marks it "CALIBRATED". The values come from the last
        /// Timer_Tick, so they can be up to 200 ms old.
        /// </summary>
        private void buttonRecord_Click(object sender, RoutedEventArgs e)
        {
            int iSlotOffset = 0;
            string strTemp = "";

            if (intSelectedJointCalibration == 0)
            {
                iSlotOffset = 0;
            }
            else if (intSelectedJointCalibration == 1)
            {
                iSlotOffset = 10;
            }

            if (RadioButtonP1.IsChecked == true)
            {
                // Only the first six pose values are copied. AUXJoint has six elements, but only
                // elements 0 and 1 are written here.
                Array.Copy(fCurrentRobotPosition_6x1, CalibratedArray[0+iSlotOffset].Position, 6);
                Array.Copy(fCurrentAUXPosition, CalibratedArray[0+iSlotOffset].AUXJoint, 2);
                CalibratedArray[0 + iSlotOffset].Calibrated = "CALIBRATED";
            }
            if (RadioButtonP2.IsChecked == true)
            {
                Array.Copy(fCurrentRobotPosition_6x1, CalibratedArray[1 + iSlotOffset].Position, 6);
                Array.Copy(fCurrentAUXPosition, CalibratedArray[1 + iSlotOffset].AUXJoint, 2);
                CalibratedArray[1 + iSlotOffset].Calibrated = "CALIBRATED";
            }
            if (RadioButtonP3.IsChecked == true)
            {
                Array.Copy(fCurrentRobotPosition_6x1, CalibratedArray[2 + iSlotOffset].Position, 6);
                Array.Copy(fCurrentAUXPosition, CalibratedArray[2 + iSlotOffset].AUXJoint, 2);
                CalibratedArray[2 + iSlotOffset].Calibrated = "CALIBRATED";
            }
            if (RadioButtonP4.IsChecked == true)
            {
                Array.Copy(fCurrentRobotPosition_6x1, CalibratedArray[3 + iSlotOffset].Position, 6);
                Array.Copy(fCurrentAUXPosition, CalibratedArray[3 + iSlotOffset].AUXJoint, 2);
                CalibratedArray[3 + iSlotOffset].Calibrated = "CALIBRATED";
            }
            if (RadioButtonP5.IsChecked == true)
            {
                Array.Copy(fCurrentRobotPosition_6x1, CalibratedArray[4 + iSlotOffset].Position, 6);
                Array.Copy(fCurrentAUXPosition, CalibratedArray[4 + iSlotOffset].AUXJoint, 2);
                CalibratedArray[4 + iSlotOffset].Calibrated = "CALIBRATED";
            }
            // The confirmation text formats the 12-element copy, so it shows the six pose values
            // plus J7 and J8, the same values just recorded.
            strTemp = "[ " + fCurrentRobotPosition_12x1[0].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[1].ToString("0.0") + ", " +
                     fCurrentRobotPosition_12x1[2].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[3].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[4].ToString("0.0") + ", " +
                     fCurrentRobotPosition_12x1[5].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[6].ToString("0.0") + ", " + fCurrentRobotPosition_12x1[7].ToString("0.0") + " ]";
            ShowWarningPopup("Calibrated: " + strTemp);
            UpdateCalibration();
        }

        /// <summary>
        /// Picks the P radio button that buttonRecord_Click uses and sets the preset target for
        /// only the selected joint. For example J8 index 2 checks P3 and sets fAUXPosition[1] to
        /// 144 while fAUXPosition[0] keeps its last value.
        /// </summary>
        private void comboBoxCalibrationPoint_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxJointSelection.SelectedIndex == 0)
            {
                switch (comboBoxCalibrationPoint.SelectedIndex)
                {
                    case 0:
                        RadioButtonP1.IsChecked = true;
                        fAUXPosition[0] = 0.0f;
                        break;
                    case 1:
                        RadioButtonP2.IsChecked = true;
                        fAUXPosition[0] = 30.0f;
                        break;
                    case 2:
                        RadioButtonP3.IsChecked = true;
                        fAUXPosition[0] = 60.0f;
                        break;
                    case 3:
                        RadioButtonP4.IsChecked = true;
                        fAUXPosition[0] = -30.0f;
                        break;
                    case 4:
                        RadioButtonP5.IsChecked = true;
                        fAUXPosition[0] = -60.0f;
                        break;
                    default:
                        // Handle unexpected selection index
                        break;
                }
            }
            else if (comboBoxJointSelection.SelectedIndex == 1)
            {
                // J8's presets are 72 degrees apart, so P1–P5 are spread evenly over a full turn.
                switch (comboBoxCalibrationPoint.SelectedIndex)
                {
                    case 0:
                        RadioButtonP1.IsChecked = true;
                        fAUXPosition[1] = 0.0f;
                        break;
                    case 1:
                        RadioButtonP2.IsChecked = true;
                        fAUXPosition[1] = 72.0f;
                        break;
                    case 2:
                        RadioButtonP3.IsChecked = true;
                        fAUXPosition[1] = 144.0f;
                        break;
                    case 3:
                        RadioButtonP4.IsChecked = true;
                        fAUXPosition[1] = 216.0f;
                        break;
                    case 4:
                        RadioButtonP5.IsChecked = true;
                        fAUXPosition[1] = 288.0f;
                        break;
                    default:
                        // Handle unexpected selection index
                        break;
                }
            }
        }


        /// <summary>
        /// Runs the calibration on the controller. It resets it, adds every recorded J7 point as
        /// axis 0 and every recorded J8 point as axis 1, starts the solve, then writes the returned
        /// base and DH values back. It returns false at the first nonzero feedback, so later steps
        /// are not sent. It returns true only after SetDH succeeds.
        /// </summary>
        private bool StartCalibration()
        {
            int iSlotOffset = 0;
            uint uFeedback = 0;

            if (ToolbarUI == null || ToolbarUI.RobotStatusProvider == null)
            {
                ShowWarningPopup("No Connection with TMflow");
                return false;
            }
            else
            {
               

                // The reset comes first so points from an earlier run are not mixed into this
                // solve.
                uFeedback = ToolbarUI.AuxiliaryAxesProvider.ResetCalibration();
                if(uFeedback != 0)
                {
                    ShowWarningPopup("Error while reseting calibration");
                    return false;
                }

                iSlotOffset = 0;
                
                // All rotation values are zero, so each point sends only the recorded pose and the
                // two axis angles.
                float[] fRotation = new float[6];
                

                for (int i = 0; i < 5; i++)
                {
                    if(CalibratedArray[i+iSlotOffset].Calibrated == "CALIBRATED")
                    {
                        // AUXJoint[..2] builds a new two-element array with J7 and J8. Slots not
                        // marked "CALIBRATED" are skipped, so fewer than five points per axis can
                        // be sent.
                        uFeedback = ToolbarUI.AuxiliaryAxesProvider.AddCalibrationPos(0, CalibratedArray[i + iSlotOffset].Position, fRotation, CalibratedArray[i + iSlotOffset].AUXJoint[..2]);
                    }
                    if (uFeedback != 0)
                    {
                        MessageBox.Show("Error while adding calibration [" + i.ToString() + "] :Position:[" + string.Join(", ", CalibratedArray[i + iSlotOffset].Position) +
                            "], [AUX:[" + string.Join(", ", CalibratedArray[i + iSlotOffset].AUXJoint[..2]) + "]");
                        return false;
                    }
                }
                // Slots 10–14 hold J8's points, matching the offset used by buttonRecord_Click.
                iSlotOffset = 10;
                for (int i = 0; i < 5; i++)
                {
                    if (CalibratedArray[i + iSlotOffset].Calibrated == "CALIBRATED")
                    {
                        uFeedback = ToolbarUI.AuxiliaryAxesProvider.AddCalibrationPos(1, CalibratedArray[i + iSlotOffset].Position, fRotation, CalibratedArray[i + iSlotOffset].AUXJoint[..2]);
                    }
                    if (uFeedback != 0)
                    {
                        MessageBox.Show("Error while adding calibration [" + i.ToString() + "] :Position:[" + string.Join(", ", CalibratedArray[i + iSlotOffset].Position) +
                            "], [AUX:[" + string.Join(", ", CalibratedArray[i + iSlotOffset].AUXJoint[..2]) + "]");
                        return false;
                    }
                }

                // The solve fills fCurrentAUXBase (six values), fcalibratedScore and fcalibratedDH
                // by ref. WriteToFile_Calibration stores these same arrays after a true return.
                uFeedback = ToolbarUI.AuxiliaryAxesProvider.StartCalibration(ref fCurrentAUXBase, ref fcalibratedScore, ref fcalibratedDH);
                if(uFeedback != 0)
                {
                    MessageBox.Show("Error while getting calculation result");
                    return false;
                }

                // The base is written before the DH values. If SetCurrentAuxBase fails, SetDH is
                // not called.
                uFeedback = ToolbarUI.AuxiliaryAxesProvider.SetCurrentAuxBase(fCurrentAUXBase);
                if (uFeedback != 0)
                {
                    MessageBox.Show("Error while writting result");
                    return false;
                }

                uFeedback = ToolbarUI.AuxiliaryAxesProvider.SetDH(fcalibratedDH);
                if (uFeedback != 0)
                {
                    MessageBox.Show("Error while writting DH");
                    return false;
                }

                // Builds the summary in the shared strTemp field: six base values, the first two
                // scores, then the ten DH values with a closing brace after the last.
                strTemp = "Done, result = " + fCurrentAUXBase[0].ToString("0.0") + ", " + fCurrentAUXBase[1].ToString("0.0") + ", " + fCurrentAUXBase[2].ToString("0.0") + ", " + fCurrentAUXBase[3].ToString("0.0") + ", " + fCurrentAUXBase[4].ToString("0.0") + ", " + fCurrentAUXBase[5].ToString("0.0") + ", " +
                    "Score = {" + fcalibratedScore[0].ToString("0.0") + ", " + fcalibratedScore[1].ToString("0.0") + "}DH = {";

                for(int i = 0; i < 10; i++)
                {
                    if(i < 9)
                    {
                        strTemp = strTemp + fcalibratedDH[i].ToString("0.0") + ", ";
                    }
                    else
                    {
                        strTemp = strTemp + fcalibratedDH[i].ToString("0.0") + "}";
                    }
                }
                    
                ShowWarningPopup(strTemp);
                return true;
            }
        }
        /// <summary>
        /// WriteToRobot runs whether or not calibration succeeded, so the current limit values are
        /// sent again either way.
        /// </summary>
        private void buttonCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // StartCalibration returns false when the calibration failed or was skipped. The file
            // is then left as it is, so a previously saved calibration is not overwritten.
            bool bCalibrated = StartCalibration();

            WriteToRobot();
            if (bCalibrated)
            {
                WriteToFile_Calibration();
            }
        }


        /// <summary>
        /// Read, merge, write. The existing file is parsed twice: as Data, where a JsonException
        /// skips the save, and as a loose dictionary, so keys the setting save does not touch, such
        /// as the calibration results, are kept. Only AUXJointLimit and AUXSpeedLimit are replaced,
        /// and the whole dictionary is written back.
        /// </summary>
        private void WriteToFile_Setting()
        {
            string strReadContent = "";
            string[] strFileList = new string[1];
            //Read from file
            Dictionary<string, object> FileContentDictionary = new();
            Data Values = new Data();
            try
            {
                if (ToolbarUI == null || ToolbarUI.TextFileProvider == null)
                {
                    ShowWarningPopup("[Load] No connection with TMflow...");
                    return;
                }

                ToolbarUI.TextFileProvider.GetTextFileList(ref strFileList);
                ToolbarUI.TextFileProvider.ReadTextFile(strFileName, ref strReadContent);

                if (strFileList != null && strFileList.Length > 0)
                {
                    // When the file is not in the list, the dictionary stays empty and the written
                    // file holds only the two setting keys.
                    if (strFileList.Contains(strFileName))
                    {
                        // The specified text file already exists
                        Values = JsonSerializer.Deserialize<Data>(strReadContent);
                        if (Values != null)
                        {
                            FileContentDictionary = JsonSerializer.Deserialize<Dictionary<string, object>>(strReadContent) ?? new Dictionary<string, object>();

                        }
                    }
                }
                if (Values != null)
                {
                    // iJointLimit is assigned by reference; it is serialized as a JSON array of
                    // four ints in the order J7 lower, J7 upper, J8 lower, J8 upper.
                    Values.AUXJointLimit = iJointLimit;
                    Values.AUXSpeedLimit = AUXSpeedLimit;

                    FileContentDictionary["AUXJointLimit"] = Values.AUXJointLimit;
                    FileContentDictionary["AUXSpeedLimit"] = Values.AUXSpeedLimit;

                }

                // Indented output keeps the file readable; the serializer only formats and changes
                // no values.
                JsonSerializerOptions options = new() { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(FileContentDictionary, options);

                ToolbarUI.TextFileProvider.WriteTextFile(strFileName, jsonString);
                ShowWarningPopup("Setting Saved Successfully");
            }
            catch (JsonException ex)
            {
                // Nothing is written in this path; the existing file stays as it was.
                textBlockDebug_Status.Text = "JSON file error: " + ex.Message;
                Values = new Data();
            }
            catch (Exception ex)
            {
                textBlockDebug_Status.Text = "Failed to save setting: " + ex.Message;
            }
        }

        /// <summary>
        /// Same read-merge-write as WriteToFile_Setting, but it replaces only the AUXBase,
        /// calibratedScore and calibratedDH keys. The limit keys already in the file are kept.
        /// </summary>
        private void WriteToFile_Calibration()
        {
            string strReadContent = "";
            string[] strFileList = new string[1];
            //Read from file
            Dictionary<string, object> FileContentDictionary = new();
            Data Values = new Data();
            try
            {
                if (ToolbarUI == null || ToolbarUI.TextFileProvider == null)
                {
                    ShowWarningPopup("[Load] No connection with TMflow...");
                    return;
                }

                ToolbarUI.TextFileProvider.GetTextFileList(ref strFileList);
                ToolbarUI.TextFileProvider.ReadTextFile(strFileName, ref strReadContent);

                if (strFileList != null && strFileList.Length > 0)
                {
                    if (strFileList.Contains(strFileName))
                    {
                        // The specified text file already exists
                        Values = JsonSerializer.Deserialize<Data>(strReadContent);
                        if (Values != null)
                        {
                            FileContentDictionary = JsonSerializer.Deserialize<Dictionary<string, object>>(strReadContent) ?? new Dictionary<string, object>();

                        }
                    }
                }
                if (Values != null)
                {
                    // The arrays are the ones StartCalibration filled by ref, so
                    // buttonCalibrate_Click calls this only after a true return.
                    Values.AUXBase = fCurrentAUXBase;
                    Values.calibratedScore = fcalibratedScore;
                    Values.calibratedDH = fcalibratedDH;

                    FileContentDictionary["AUXBase"] = Values.AUXBase;
                    FileContentDictionary["calibratedScore"] = Values.calibratedScore;
                    FileContentDictionary["calibratedDH"] = Values.calibratedDH;

                }

                JsonSerializerOptions options = new() { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(FileContentDictionary, options);

                ToolbarUI.TextFileProvider.WriteTextFile(strFileName, jsonString);
                ShowWarningPopup("Calibration Saved Successfully");
            }
            catch (JsonException ex)
            {
                textBlockDebug_Status.Text = "JSON file error: " + ex.Message;
                Values = new Data();
            }
            catch (Exception ex)
            {
                textBlockDebug_Status.Text = "Failed to save calibration: " + ex.Message;
            }
        }

        /// <summary>
        /// Loads the limits into the Setting text boxes. If the file is not listed, it is created
        /// from a default Data object, and the defaults (-90, 90, -360, 360 and speed 90) are shown
        /// instead. Keys missing from an existing file keep Data's constructor defaults after
        /// deserialization. Errors go to the status text block and the boxes keep their current
        /// text.
        /// </summary>
        private void ReadfromFile()
        {
            string strReadContent = "";
            string[] strFileList = new string[1];
            //Read from file
            Dictionary<string, object> FileContentDictionary = new();
            Data Values = new Data();

            JsonSerializerOptions options = new() { WriteIndented = true };
            try
            {
                // Built before the connection check so the same default JSON can create the file
                // in either branch below.
                string jsonString = JsonSerializer.Serialize(Values, options);

                if (ToolbarUI == null || ToolbarUI.TextFileProvider == null)
                {
                    ShowWarningPopup("[Load] No connection with TMflow...");
                    return;
                }

                ToolbarUI.TextFileProvider.GetTextFileList(ref strFileList);
                ToolbarUI.TextFileProvider.ReadTextFile(strFileName, ref strReadContent);


                

                if (strFileList.Length == 0)
                {
                    // No text file currently existed
                    ToolbarUI.TextFileProvider.NewTextFile(strFileName, jsonString);
                }
                if (strFileList != null && strFileList.Length > 0)
                {
                    if (strFileList.Contains(strFileName))
                    {
                        // The specified text file already exists
                        Values = JsonSerializer.Deserialize<Data>(strReadContent);
                    }
                    else
                    {
                        ToolbarUI.TextFileProvider.NewTextFile(strFileName, jsonString);
                    }
                    // These text boxes are the only place the loaded limits go; ReadTable, called
                    // next in UserControl_Loaded, copies them into iJointLimit.
                    if (Values != null)
                    {
                        textBox_J7_Lowerlimit.Text = Values.AUXJointLimit[0].ToString();
                        textBox_J7_Upperlimit.Text = Values.AUXJointLimit[1].ToString();
                        textBox_J8_Lowerlimit.Text = Values.AUXJointLimit[2].ToString();
                        textBox_J8_Upperlimit.Text = Values.AUXJointLimit[3].ToString();
                        textBox_AUXSpeedlimit.Text = Values.AUXSpeedLimit.ToString();
                    }
                }
            }
            catch (JsonException ex)
            {
                textBlockDebug_Status.Text = "JSON file error: " + ex.Message;
                Values = new Data();
            }
            catch (Exception ex)
            {
                textBlockDebug_Status.Text = "JSON file error: " + ex.Message;
            }

        }
        /// <summary>
        /// The parse runs first so bad input stops the save before anything reaches the controller
        /// or the file. When it succeeds, the limits are sent to the robot first and then merged
        /// into the file.
        /// </summary>
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReadTable();
            }
            catch (Exception ex)
            {
                ShowWarningPopup("Joint and speed limits must be whole numbers");
                textBlockDebug_Status.Text = ex.Message;
                return;
            }
            WriteToRobot();

            WriteToFile_Setting();
        }


        /// <summary>
        /// One recorded calibration point: the robot pose in Position, the J7/J8 angles in
        /// AUXJoint[0..1], and a status string. StartCalibration compares that string with
        /// "CALIBRATED" and UpdateCalibration shows it. Joint is not written by the recording code.
        /// </summary>
        public class CalibrateArray
        {
            public Single[] Position { get; set; }
            public Single[] Joint { get; set; }
            public Single[] AUXJoint { get; set; }
            public string Calibrated { get; set; }


            public CalibrateArray()
            {
                Position = new Single[6];  // [x, y, z, roll, pitch, yaw]
                Joint = new Single[6];
                // Six elements are allocated, but the recording and calibration code use only the
                // first two.
                AUXJoint = new Single[6];
                Calibrated = "UNCALIBRATED";
            }
        }




        /// <summary>
        /// JSON shape of the settings file. Property names become the keys that the two write
        /// methods replace in the merged dictionary, so renaming a property changes which key is
        /// read back.
        /// </summary>
        public class Data
        {
            
            public float[] AUXBase { get; set; }
            public float[] calibratedScore { get; set; }
            public float[] calibratedDH { get; set; }
            public int[] AUXJointLimit { get; set; }
            public int AUXSpeedLimit { get; set; }


            public Data()
            {
                AUXBase = new float[6];
                // -1 marks a score that no calibration has produced yet; StartCalibration
                // overwrites the array after a solve.
                calibratedScore = new float[2] { -1, -1 }; // calibratedScore
                calibratedDH = new float[10];
                // Defaults used when a file is created or a key is missing; order is J7 lower, J7
                // upper, J8 lower, J8 upper.
                AUXJointLimit = new int[4] { -90, 90, -360, 360 };
                AUXSpeedLimit = 90;

            }
        }
    }
}
