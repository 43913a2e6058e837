/*
 * Keeps application-wide defaults for the tools in one shared object backed by a
 * BaseSettingConfigurationHandler: which drawings, options, visible tools, window geometry and the
 * context menu path flag. ReadFromFile opens the configuration at DefSettingFilename and copies
 * values from application elements and from the active session's user role element into fields.
 * SaveToFile removes a set of application elements, writes the fields back into the role element,
 * inserts the program name and version, and saves. GeometryToString and GeometryFromString turn a
 * form's position, size and state into one string and back, guarded by a snapshot of the screens'
 * working areas.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrawTools
{
    public class DefaultSetting
    {
        private static DefaultSetting defaultSetting;

        private string _ts_DefaultsSettingsFolder = StringTable.GetString(26449);
        /// <summary>
        /// Created on first access with DefSettingFilename as its file name. SettingFilename later
        /// reads or replaces that name through Settings.FileName.
        /// </summary>
        public pelnovel.Settings Settings { get { if (settings == null) { settings = new pelnovel.Settings(DefSettingFilename); } return settings; } }
        private pelnovel.Settings settings;

        private string _ts_PluginCodeName = StringTable.GetString(24742);

        private string _ts_PluginIdentifierNumberSeparator = StringTable.GetString(24756);

        private string programName = StringTable.GetString(24766);

        private string versionNumber = StringTable.GetString(24728);

        /// <summary>
        /// The constructor is private, so GetInstance is the only way to get an object, and it
        /// returns the same one on every call.
        /// </summary>
        private DefaultSetting()
        {
            _currentMasterSettings = new BaseSettingConfigurationHandler();
        }

        public static DefaultSetting GetInstance()
        {
            if (defaultSetting == null)
            {
                defaultSetting = new DefaultSetting();
            }
            return defaultSetting;
        }

        public string ProgramName
        {
            get
            {
                return programName;
            }
            set
            {
            }
        }
        public string VersionNumber
        {
            get
            {
                return versionNumber;
            }
            set
            {
            }
        }

        private int whichDrawings;
        private string options;
        private bool contextMenuFileFullPath;
        private string visibleTools;

        private string windowGeometry;

        public string InternalProgramCodeName
        {
            get
            {
                return _ts_PluginCodeName;
            }
            set
            {


            }
        }

        public string ProgramIdentifierNumber
        {
            get
            {
                // Built anew on each read from a separator, a string-table piece and the version
                // from pelnovel.Constants.GetTSVersion, so DefSettingFilename follows that
                // version.
                return _ts_PluginIdentifierNumberSeparator + StringTable.GetString(24732) + pelnovel.Constants.GetTSVersion();
            }
            set
            {

            }
        }

        public string DefSettingFilename
        {
            get
            {

                // The file name is the folder, a string-table piece, the program identifier and a
                // string-table suffix, joined in that order.
                return _ts_DefaultsSettingsFolder + StringTable.GetString(24732) + ProgramIdentifierNumber + StringTable.GetString(24802);

            }
            set
            {

            }
        }

        public int WhichDrawings
        {
            get { return whichDrawings; }
            set { whichDrawings = value; }
        }

        public string Options
        {
            get { return options; }
            set { options = value; }
        }

        public string WindowGeometry
        {
            get { return windowGeometry; }
            set { windowGeometry = value; }
        }

        private BaseSettingConfigurationHandler _currentMasterSettings;
        public string SettingFilename
        {
            get { return Settings.FileName; }
            set { Settings.FileName = value; }
        }

        public bool ContextMenuFileFullPath
        {
            get { return contextMenuFileFullPath; }
            set { contextMenuFileFullPath = value; }
        }

        /// <summary>
        /// Has no setter, and SaveToFile does not write it, so it only reflects what ReadFromFile
        /// loaded.
        /// </summary>
        public string VisibleTools
        {
            get { return visibleTools; }
        }

        public bool ReadFromFile()
        {
            // error starts true and is never changed, so the method returns true whether or not
            // the configuration opened.
            bool error = true;
            // load file if it exists

            if (_currentMasterSettings.OpenConfiguration(DefSettingFilename))
            {

                // If OpenConfiguration fails, every field keeps its earlier value. The current
                // program name and version are passed in as the fallback values.
                programName = _currentMasterSettings.RetrieveApplicationElementValue(StringTable.GetString(26034), programName);
                versionNumber = _currentMasterSettings.RetrieveApplicationElementValue(StringTable.GetString(26046), versionNumber);

                UserRoleConfigurationElement activeSessionUserRoleConfigurationElement = _currentMasterSettings.RetrieveActiveSessionUserRoleConfigurationElement();
                // The role fields are copied only when the active session has a role element.
                if (activeSessionUserRoleConfigurationElement != null)
                {
                    contextMenuFileFullPath = activeSessionUserRoleConfigurationElement.ContextMenuFileFullPath;
                    options = activeSessionUserRoleConfigurationElement.Options;
                    visibleTools = activeSessionUserRoleConfigurationElement.VisibleTools;
                    whichDrawings = activeSessionUserRoleConfigurationElement.WhichDrawings;
                    windowGeometry = activeSessionUserRoleConfigurationElement.WindowGeometry;
                }
            }


            return error;
        }


        public bool SaveToFile()
        {
            // Removes seven application elements first. The two for program name and version are
            // inserted again below with the current values.
            SetGeneralSettingsValues();

            UserRoleConfigurationElement activeSessionUserRoleConfigurationElement = _currentMasterSettings.RetrieveActiveSessionUserRoleConfigurationElement();
            // Without a role element, the role fields are not saved, but the program name and
            // version still are.
            if (activeSessionUserRoleConfigurationElement != null)
            {
                activeSessionUserRoleConfigurationElement.Options = options;
                activeSessionUserRoleConfigurationElement.WhichDrawings = whichDrawings;
                activeSessionUserRoleConfigurationElement.WindowGeometry = windowGeometry;
                activeSessionUserRoleConfigurationElement.ContextMenuFileFullPath = contextMenuFileFullPath;
            }

            _currentMasterSettings.InsertApplicationElementValue(StringTable.GetString(26034), programName);
            _currentMasterSettings.InsertApplicationElementValue(StringTable.GetString(26046), versionNumber);

            return _currentMasterSettings.SaveConfiguration();
        }


        private void SetGeneralSettingsValues()
        {
            _currentMasterSettings.RemoveApplicationElement(StringTable.GetString(26034));
            _currentMasterSettings.RemoveApplicationElement(StringTable.GetString(26046));
            _currentMasterSettings.RemoveApplicationElement(StringTable.GetString(24768));
            _currentMasterSettings.RemoveApplicationElement(StringTable.GetString(24815));
            _currentMasterSettings.RemoveApplicationElement(StringTable.GetString(24824));
            _currentMasterSettings.RemoveApplicationElement(StringTable.GetString(24786));
            _currentMasterSettings.RemoveApplicationElement(StringTable.GetString(24611));
        }

        /// <summary>
        /// Parses window geometry from a string and applies it to a form
        /// </summary>
        public void GeometryFromString(Form formIn)
        {
            // Expects the fields in the order GeometryToString writes them: x, y, width, height,
            // window state, centre x, centre y and the screens string. Fewer than five fields
            // makes geoArray[4] throw, and int.Parse throws on a non-numeric field.
            if (string.IsNullOrEmpty(windowGeometry)) { return; } // GEOMETRY FROM STRING
            string[] geoArray = windowGeometry.Split('|');
            string windowState = geoArray[4];
            if (windowState == StringTable.GetString(24635))
            {
                Point formPos = new Point(int.Parse(geoArray[0]), int.Parse(geoArray[1]));
                Size formSize = new Size(int.Parse(geoArray[2]), int.Parse(geoArray[3]));

                // The stored position and size are applied only when the current screens' working
                // areas match field 7 exactly. A layout saved on another screen arrangement leaves
                // the form as it is.
                if (ScreensGeometryToString() == geoArray[7])
                {
                    formIn.Location = formPos;
                    formIn.Size = formSize;
                    formIn.StartPosition = FormStartPosition.Manual;
                    formIn.WindowState = FormWindowState.Normal;
                }
            }
            else if (windowState == StringTable.GetString(24636))
            {
                // For a maximized window, only the stored centre point is used, as the location.
                // This picks the screen the form maximizes on, and the saved size is not applied.
                formIn.Location = new Point(int.Parse(geoArray[5]), int.Parse(geoArray[6]));
                formIn.StartPosition = FormStartPosition.Manual;
                formIn.WindowState = FormWindowState.Maximized;
            }

        }
        /// <summary>
        /// Parses geometry info from a form into a string
        /// </summary>
        public string GeometryToString(Form mainForm)
        {
            // Fields 5 and 6 are the centre of the form, using integer division. For example,
            // location (100, 50) with size 800 by 600 gives 100 + 400 = 500 and 50 + 300 = 350.
            return
            mainForm.Location.X + StringTable.GetString(24586) +
            mainForm.Location.Y + StringTable.GetString(24586) +
            mainForm.Size.Width + StringTable.GetString(24586) +
            mainForm.Size.Height + StringTable.GetString(24586) +
            mainForm.WindowState + StringTable.GetString(24586) +
            (mainForm.Location.X + mainForm.Size.Width / 2) + StringTable.GetString(24586) +
            (mainForm.Location.Y + mainForm.Size.Height / 2) + StringTable.GetString(24586) +
            ScreensGeometryToString();
        }

        public string ScreensGeometryToString()
        {
            string outStr = "";
            Screen[] sArr = Screen.AllScreens;

            foreach (Screen s in sArr)
            {
                // Working areas are joined without a separator, each in Rectangle.ToString form
                // such as {X=0,Y=0,Width=1920,Height=1040}. Any change in the number, size or
                // layout of screens changes the string.
                outStr += s.WorkingArea.ToString();
            }
            return outStr;
        }
    }
}
