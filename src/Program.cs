/*
 * Entry point that fills in the Security singleton's names and version, and only when permission
 * is granted shows the main form owned by the Tekla Structures window and runs its message loop.
 */
using System;
using System.Windows.Forms;
using Tekla.Structures;
using pelnovel;
using DrawTools;

/// <summary>
/// Entry-class.
/// </summary>
static class Launcher
{
    /// <summary>
    /// Entry-point.
    /// </summary>
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        Security mySec = Security.GetInstance();
        mySec.PublicProgramName = DefaultSetting.GetInstance().ProgramName;
        mySec.PublicVersionNumber = DefaultSetting.GetInstance().VersionNumber;

        mySec.SecretProgramNameString = StringTable.GetString(31124);
        mySec.SecretVersionNumberString = DefaultSetting.GetInstance().VersionNumber;

        if (mySec.ObtainPermission(true))
        {
            MainForm mForm = new MainForm();
            mForm.Show(TeklaStructures.MainWindow);
            // The form may already be disposed during Show, and Application.Run is skipped in that
            // case.
            if (!mForm.IsDisposed)
            {
                Application.Run(mForm);
            }
        }
    }
}
