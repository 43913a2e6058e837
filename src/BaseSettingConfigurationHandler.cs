using System;
using System.IO;
using System.Configuration;
using System.Reflection;
using System.Security;
using System.Windows.Forms;

namespace DrawTools
{
    /// <summary>
    /// Class BaseSettingConfigurationHandler.
    /// </summary>
    public class BaseSettingConfigurationHandler
    {
        /// <summary>
        /// The config
        /// </summary>
        private Configuration config;

        /// <summary>
        /// Gets or sets the configuration file.
        /// </summary>
        /// <value>The configuration file.</value>
        public string ConfigurationFile { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseSettingConfigurationHandler" /> class.
        /// </summary>
        public BaseSettingConfigurationHandler()
        {

        }

        /// <summary>
        /// Opens the configuration.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>System.Boolean.</returns>
        public bool OpenConfiguration(string file)
        {
            // Returns true only when the mapped file opened. ConfigurationFile is set to the
            // resolved path in every case.
            bool success = false;
            // Relative names resolve next to the executing assembly. A rooted name is used as
            // given, because Path.Combine returns the second path when it is rooted.
            string filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), file);
            try
            {
                // For a specific file
                ExeConfigurationFileMap customConfigFile = new ExeConfigurationFileMap();
                customConfigFile.ExeConfigFilename = filePath;
                // ConfigurationUserLevel.None opens only the mapped file, with no per-user
                // configuration layered on top.
                config = ConfigurationManager.OpenMappedExeConfiguration(customConfigFile, ConfigurationUserLevel.None);
                success = true;
            }
            catch (Exception)
            {
                // On a failed open the file is rebuilt. Any error during the rebuild is dropped
                // and false is still returned.
                try
                {
                    // config file is corrupt. rebuild it.
                    this.ConfigurationFile = filePath;
                    this.RecreateConfigurationFile();
                }
                catch { }
            }
            finally
            {
                // set after the try.
                this.ConfigurationFile = filePath;
            }
            return success;
        }


        /// <summary>
        /// Does nothing when the file does not exist. Otherwise the file is deleted, reopened
        /// through OpenConfiguration and saved, which writes a fresh file.
        /// </summary>
        public void RecreateConfigurationFile()
        {
            if (File.Exists(this.ConfigurationFile))
            {
                File.Delete(this.ConfigurationFile);
                // ConfigurationFile is already a full path here, so Path.Combine in
                // OpenConfiguration leaves it unchanged.
                OpenConfiguration(this.ConfigurationFile);
                config.Save();//force create.
            }
        }



        #region UserRoleConfigurationSection


        /// <summary>
        /// Retrieves the user role configuration section.
        /// </summary>
        /// <returns>UserRoleConfigurationSection.</returns>
        private UserRoleConfigurationSection RetrieveUserRoleConfigurationSection()
        {
            UserRoleConfigurationSection section = null;
            // Null when no configuration has been opened.
            if (this.config != null)
            {
                section = getUserRoleConfigurationSection();
            }

            return section;
        }

        /// <summary>
        /// Gets the user role configuration section.
        /// </summary>
        /// <returns>UserRoleConfigurationSection.</returns>
        private UserRoleConfigurationSection getUserRoleConfigurationSection()
        {
            UserRoleConfigurationSection section = config.GetSection(UserRoleConfigurationSection.SECTION_NAME) as UserRoleConfigurationSection;
            if (section == null)
            {
                section = new UserRoleConfigurationSection();
                // Adding registers a missing section in config. The following GetSection returns
                // the registered instance, which Save then writes.
                config.Sections.Add(UserRoleConfigurationSection.SECTION_NAME, section);
                section = config.GetSection(UserRoleConfigurationSection.SECTION_NAME) as UserRoleConfigurationSection;
            }
            return section;
        }



        #endregion

        #region Save Configurations
        /// <summary>
        /// Saves the configuration.
        /// </summary>
        /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
        public bool SaveConfiguration()
        {
            bool success = false;
            // Without an opened configuration nothing is saved and false is returned.
            if (config == null)
            {
                return success;
            }
            try
            {
                config.Save();
                success = true;

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return success;
        }
        #endregion

        #region Tekla Workingarea Role

        /// <summary>
        /// Retrieves the active session user role configuration element.
        /// </summary>
        /// <returns>UserRoleConfigurationElement.</returns>
        public UserRoleConfigurationElement RetrieveActiveSessionUserRoleConfigurationElement()
        {
            UserRoleConfigurationElement element = null;
            // The active Tekla session's role name selects which element of the section is
            // returned.
            string roleName = DrawTools.Core.Session.GetTeklaActiveSessionRoleName();
            var section = this.RetrieveUserRoleConfigurationSection();
            if (section != null)
            {
                element = section.GetActiveSessionUserRoleConfigurationElement(roleName);
            }
            return element;

        }
        #endregion

        #region KeyValueExtensions

        /// <summary>
        /// Retrieves the application element value.
        /// </summary>
        /// <param name="elementName">Name of the element.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>System.String.</returns>
        public string RetrieveApplicationElementValue(string elementName, string defaultValue)
        {
            string s = string.Empty;
            // Requires an opened configuration, because config is dereferenced without a check.
            KeyValueConfigurationElement element = this.config.AppSettings.Settings[elementName];
            if (element != null)
            {
                s = element.Value;
            }
            else
            {
                s = defaultValue;
            }
            return s;
        }

        /// <summary>
        /// Inserts the application element value.
        /// </summary>
        /// <param name="elementName">Name of the element.</param>
        /// <param name="elementValue">The element value.</param>
        public void InsertApplicationElementValue(string elementName, string elementValue)
        {
            this.config.AppSettings.Settings.Add(new KeyValueConfigurationElement(elementName, elementValue));
        }

        /// <summary>
        /// Removes the application element.
        /// </summary>
        /// <param name="elementName">Name of the element.</param>
        public void RemoveApplicationElement(string elementName)
        {
            if (config != null)
            {
                this.config.AppSettings.Settings.Remove(elementName);
            }
        }

        #endregion

    }
}
