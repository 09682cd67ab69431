/*
 * Loads a saved positioner calibration for a TMflow node, shows it in the page and builds the
 * script that the node writes when it is saved. The host first calls InitializeNode to hand over
 * its API object. On Loaded, ReadDataFromFile reads the text file "Positioner_Cal" as JSON into
 * Data and fills the text boxes. It also builds one block of Aux_ commands, keeps it in
 * UserSaveData and writes a copy to disk. The Save button sets fgSave only when the first
 * calibration score is at least 0.01, and InscribeScript emits the block only when fgSave is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using TMcraft;

namespace Positioner_Node_Setup
{
/// <summary>
/// Interaction logic for MainPage.xaml
/// </summary>
public partial class MainPage : UserControl , ITMcraftNodeEntry
{
    // UI API command from TMflow to get node parameter from UI       
    TMcraftNodeAPI NodeUI = new TMcraftNodeAPI();

    /// <summary>
    /// Replaced in InitializeTimer by a 300 ms timer that runs TimerCheck. The Loaded and Unloaded
    /// handlers start and stop it.
    /// </summary>
    DispatcherTimer dispatcherTimer = new DispatcherTimer();
    /// <summary>
    /// Hides the warning popup two seconds after ShowWarningPopup opens it.
    /// </summary>
    DispatcherTimer _autoCloseTimer = new DispatcherTimer();

    string _TMscript = string.Empty;
    /// <summary>
    /// Gate for InscribeScript, set only by an accepted Save click.
    /// </summary>
    bool fgSave = false;
    /// <summary>
    /// Name looked up in TMflow's text file list and read as the calibration JSON.
    /// </summary>
    string strFileName = "Positioner_Cal";

    /// <summary>
    /// Script entries for InscribeScript; a successful load leaves exactly one entry holding the
    /// whole command block.
    /// </summary>
    List<string> UserSaveData = new List<string>();
    Dictionary<string, object> NodeConfigs = new Dictionary<string, object>();
    /// <summary>
    /// With this default instance every score is 0, so Save is refused until a file with a score of
    /// at least 0.01 has been loaded.
    /// </summary>
    Data data = new Data();
    public MainPage()
    {
        InitializeComponent();
        InitializeTimer();
    }
    public void InitializeNode(TMcraftNodeAPI _nodeUI)
    {
        // The provider checks in Loaded, TimerCheck and ReadDataFromFile pass only after this has
        // replaced the default API object.
        NodeUI = _nodeUI;
    }

    private void ShowWarningPopup(string strInput)
    {
        WarningText.Text = strInput;
        WarningPopup.IsOpen = true;
        _autoCloseTimer.Start();
    }
      
    private void AutoCloseTimer_Tick(object sender, EventArgs e)
    {

        // Stopping before closing makes each popup close after a single tick.
        _autoCloseTimer.Stop();
        WarningPopup.IsOpen = false;

    }

    /// <summary>
    /// JSON shape of the calibration file; property names serve as the JSON keys. Deserializing
    /// replaces the arrays with the file's own. ReadDataFromFile then needs at least 6 base, 2
    /// score, 9 DH and 4 limit values, or it lands in its catch block.
    /// </summary>
    public class Data
    {
        /// <summary>
        /// Shown as X, Y, Z, RX, RY, RZ in that order.
        /// </summary>
        float[] m_base = new float[6];        
       
        float[] m_scores = new float[2];

        /// <summary>
        /// Two groups of five, AUX1 in indices 0 to 4 and AUX2 in 5 to 9. Only the first four of
        /// each group are shown as theta, alpha, a and d, and the script sends 0 in place of
        /// indices 4 and 9.
        /// </summary>
        float[] m_DH = new float[10];

        /// <summary>
        /// Lower then upper limit for AUX1, then the same pair for AUX2.
        /// </summary>
        int[] m_limit = new int[4];

        int m_speedLimit = 0;

        public float[] AUXBase
        {
            get { return m_base; }
            set { m_base = value; }
        }

        public float[] calibratedScore
        {
            get { return m_scores; }
            set { m_scores = value; }
        }

        public float[] calibratedDH
        {
            get
            { return m_DH; }
            set
            {
                m_DH = value;
            }
        }

        public int[] AUXJointLimit
        {
            get { return m_limit; }
            set { m_limit = value; }
        }

        public int AUXSpeedLimit
        {
            get { return m_speedLimit; }
            set { m_speedLimit = value; }
        }

        public Data()
        {
            AUXBase = new float[6];
            calibratedScore = new float[2];
            calibratedDH = new float[10];
            AUXJointLimit = new int[4];
            AUXSpeedLimit = 0;
        }

    }

    private void InitializeTimer()
    {
        // New timers replace the field instances, and the Tick handlers are attached only here, so
        // this runs once, from the constructor.
        dispatcherTimer = new DispatcherTimer();
        dispatcherTimer.Interval = TimeSpan.FromMilliseconds(300);
        dispatcherTimer.Tick += TimerCheck;
        dispatcherTimer.Start();

        _autoCloseTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(2)
        };
        _autoCloseTimer.Tick += AutoCloseTimer_Tick;

    }
    private void TimerCheck(object sender, EventArgs e)
    {
        try
        {
            // Leaves at once while no host API or status provider is present; any exception is
            // shown in the popup, not thrown.
            if (NodeUI == null || NodeUI.RobotStatusProvider == null)
            {
                return;
            }


        }
        catch (Exception ex)
        {
            ShowWarningPopup(ex.Message);
        }

    }

    public void InscribeScript(ScriptWriteProvider scriptWriter)
    {
        // Nothing is written unless Save was accepted. The single entry contains several
        // newline-separated commands, appended as one piece.
        if (fgSave)
        {
            for (int i = 0; i < UserSaveData.Count; i++)
            {
                scriptWriter.AppendScript(UserSaveData[i]);
                
            }
        }
    }
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {            
            // Started again each time the page is shown; UserControl_Unloaded stops it.
            dispatcherTimer.Start();

            // Without a host connection the file is not read, and the fields keep their XAML
            // contents.
            if (NodeUI == null || NodeUI.RobotStatusProvider == null)
            {
                ShowWarningPopup("[Load] No connection with TMflow...");
                return;
            }
            
            ReadDataFromFile();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // A running timer keeps the page alive, so it is stopped once the page is closed.
        dispatcherTimer.Stop();
    }

    private void Btn_Save_Click(object sender, RoutedEventArgs e)
    {
        if (data != null)
        {
            // A score of 0.00 fails this check and 0.01 or more passes. Once disabled here, the
            // button is not re-enabled by this class.
            if(data.calibratedScore[0] < 0.01)
            {
                ShowWarningPopup("Do calibration first");
                Btn_Save.IsEnabled = false;
            }
            else
            {
                // Set before Close so that InscribeScript, run when the node is saved, sees it.
                fgSave = true;
                NodeUI.Close();
            }
            
        }        
        
    }

    private void ReadDataFromFile()
    {
        // (Optional) to check for text file exist, or to extract node parameters saved before
        string[] fileList = new string[1];
        string parameters = "";

        try
        {
            if (NodeUI == null || NodeUI.TextFileProvider == null)
            {
                ShowWarningPopup("[Load] No connection with TMflow...");
                return;
            }

            // The file is read before its name is checked in the list, but parameters is parsed
            // only when the list holds that exact name.
            NodeUI.TextFileProvider.GetTextFileList(ref fileList);
            NodeUI.TextFileProvider.ReadTextFile(strFileName, ref parameters);

            // 解析 JSON 字串
            if (fileList != null && fileList.Length != 0)
            {
                if (fileList.Contains(strFileName))
                {
                    // Malformed JSON throws and ends in the catch below, while the literal JSON
                    // null gives null and reaches the warning branch.
                    data = JsonSerializer.Deserialize<Data>(parameters);
                    if (data != null)
                    {
                        Base_X.Text = data.AUXBase[0].ToString("0.00");
                        Base_Y.Text = data.AUXBase[1].ToString("0.00");
                        Base_Z.Text = data.AUXBase[2].ToString("0.00");
                        Base_RX.Text = data.AUXBase[3].ToString("0.00");
                        Base_RY.Text = data.AUXBase[4].ToString("0.00");
                        Base_RZ.Text = data.AUXBase[5].ToString("0.00");

                        AUX1_Score.Text = data.calibratedScore[0].ToString("0.0");
                        AUX2_Score.Text = data.calibratedScore[1].ToString("0.0");

                        AUX1_DH_Theta.Text = data.calibratedDH[0].ToString("0.00");
                        AUX1_DH_Alpha.Text = data.calibratedDH[1].ToString("0.00");
                        AUX1_DH_a.Text = data.calibratedDH[2].ToString("0.00");
                        AUX1_DH_d.Text = data.calibratedDH[3].ToString("0.00");
                        // Index 4 is skipped because each axis group takes five slots.
                        AUX2_DH_Theta.Text = data.calibratedDH[5].ToString("0.00");
                        AUX2_DH_Alpha.Text = data.calibratedDH[6].ToString("0.00");
                        AUX2_DH_a.Text = data.calibratedDH[7].ToString("0.00");
                        AUX2_DH_d.Text = data.calibratedDH[8].ToString("0.00");

                        AUX1_JointLowerLimit.Text = data.AUXJointLimit[0].ToString("0");
                        AUX1_JointUpperLimit.Text = data.AUXJointLimit[1].ToString("0");
                        AUX2_JointLowerLimit.Text = data.AUXJointLimit[2].ToString("0");
                        AUX2_JointUpperLimit.Text = data.AUXJointLimit[3].ToString("0");

                        AUX_Speed.Text = data.AUXSpeedLimit.ToString("0");

                        // Cleared first so that loading again does not add a second copy of the
                        // block.
                        UserSaveData.Clear();

                        // All five commands go out as one block in this order: base, then DH, then
                        // joint limits, then speed. Values are rounded to three decimals with a
                        // point, whatever the locale, so a base X of 12.34567 is sent as 12.346.
                        var txt = "Aux_ChangeBase({"
                            +data.AUXBase[0].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            +data.AUXBase[1].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            +data.AUXBase[2].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            +data.AUXBase[3].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            +data.AUXBase[4].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            +data.AUXBase[5].ToString("0.000", CultureInfo.InvariantCulture) + "})\n"
                            + "Aux_SetCalibratedDH({"
                            + data.calibratedDH[0].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            + data.calibratedDH[1].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            + data.calibratedDH[2].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            + data.calibratedDH[3].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            + "0,"
                            + data.calibratedDH[5].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            + data.calibratedDH[6].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            + data.calibratedDH[7].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            + data.calibratedDH[8].ToString("0.000", CultureInfo.InvariantCulture) + ","
                            + "0})\n"
                            + "Aux_SetJointOverLimit({"
                            + data.AUXJointLimit[0].ToString("0", CultureInfo.InvariantCulture) + ","
                            + data.AUXJointLimit[1].ToString("0", CultureInfo.InvariantCulture) + ","
                            + data.AUXJointLimit[2].ToString("0", CultureInfo.InvariantCulture) + ","
                            + data.AUXJointLimit[3].ToString("0", CultureInfo.InvariantCulture) + "})\n"
                            + "Aux_SetJointSpeedLimit(" + data.AUXSpeedLimit.ToString("0", CultureInfo.InvariantCulture) + ")\n"
                            + "Display(\"AUX calibrated\")";

                        UserSaveData.Add(txt);

                        // A copy of the block goes to ScriptResult.txt in the application's base
                        // directory and overwrites it on each load.
                        string filePath = AppDomain.CurrentDomain.BaseDirectory;

                        string fullPath = System.IO.Path.Combine(filePath, "ScriptResult.txt");
                        File.WriteAllText(fullPath, txt);
                    }
                    else
                    {
                        ShowWarningPopup("Do calibration first");
                    }
                }
                else
                {
                    // Reached when the list has files but not this one; an empty or null list
                    // shows nothing.
                    ShowWarningPopup("Do calibration first");
                }     
              
            }
           
        }
        catch (Exception ex)
        {
            // Errors from reading, parsing, short arrays or writing the copy all end up here.
            MessageBox.Show($"File reading error: {ex.Message}");
        }
    }

    
}

}
