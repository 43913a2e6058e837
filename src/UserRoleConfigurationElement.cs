using System;
using System.Configuration;

namespace DrawTools
{
    /// <summary>
    /// Represents the configuration of a specific user role.
    /// </summary>
    public class UserRoleConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the user role.
        /// </summary>
        /// <value>The user role.</value>
        [ConfigurationProperty("UserRole", IsRequired = true)]
        public string UserRole
        {
            // Convert.ToString returns an empty string for null, so an unset value reads as ""
            // rather than null.
            get { return Convert.ToString(this["UserRole"]); }
            set { this["UserRole"] = value; }
        }

        /// <summary>
        /// Gets or sets the which drawings to show.
        /// </summary>
        /// <value>The which drawings.</value>
        [ConfigurationProperty("WhichDrawings")]
        public int WhichDrawings
        {
            // Unboxing cast; the constructor assigns an int, so a new element always holds one.
            get { return (int)this["WhichDrawings"]; }
            set { this["WhichDrawings"] = value; }
        }

        /// <summary>
        /// Gets or sets the visible tools.
        /// </summary>
        /// <value>The visible tools.</value>
        [ConfigurationProperty("VisibleTools")]
        public string VisibleTools
        {
            get { return Convert.ToString(this["VisibleTools"]); }
            set { this["VisibleTools"] = value; }
        }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        /// <value>The options.</value>
        [ConfigurationProperty("Options")]
        public string Options
        {
            get { return Convert.ToString(this["Options"]); }
            set { this["Options"] = value; }
        }

        /// <summary>
        /// Gets or sets the window geometry.
        /// </summary>
        /// <value>The window geometry.</value>
        [ConfigurationProperty("WindowGeometry")]
        public string WindowGeometry
        {
            get { return Convert.ToString(this["WindowGeometry"]); }
            set { this["WindowGeometry"] = value; }
        }

        [ConfigurationProperty("ContextMenuFileFullPath")]
        public bool ContextMenuFileFullPath
        {
            get { return (bool)(this["ContextMenuFileFullPath"]); }
            set { this["ContextMenuFileFullPath"] = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserRoleConfigurationElement"/> class.
        /// </summary>
        public UserRoleConfigurationElement()
        {
            // Right now we have the UserRole as a required property.
            // We have to set a value for it.
            // (We could set a default value for it in the property declaration above.)
            // On the other hand, because we don't have defaults for the other
            // properties, we don't have to set them here.
            UserRole = DrawTools.Core.Session.GetTeklaActiveSessionRoleName();
            // These values apply to a new element. Values loaded from the configuration file
            // replace them.
            WhichDrawings = 2;
            VisibleTools = "Visible Tools";
            Options = "Options";
            WindowGeometry = "Window Geometry";
            ContextMenuFileFullPath = false;
        }
    }
}
