/*
 * Maps the userRoles configuration section, whose entries are written as add, clear and remove
 * items inside a userRoles element. GetActiveSessionUserRoleConfigurationElement returns the entry
 * for a role name. When no entry exists, it adds a new one with that name to the collection, so
 * callers get a non-null element.
 */
using System;
using System.Configuration;

namespace DrawTools
{
    public class UserRoleConfigurationSection : ConfigurationSection
    {
        public const string SECTION_NAME = "userRoles";

        [ConfigurationProperty("userRoles")]
        [ConfigurationCollection(typeof(UserRoleConfigurationElementCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public UserRoleConfigurationElementCollection UserRoles
        {
            get { return this["userRoles"] as UserRoleConfigurationElementCollection; }
            set { this["userRoles"] = value; }
        }

        public UserRoleConfigurationElement GetActiveSessionUserRoleConfigurationElement(string roleName)
        {
            UserRoleConfigurationElement concreteUserRole = null;

            // The comparison is ordinal and case-sensitive, and the loop visits every entry,
            // keeping the last match.
            foreach (UserRoleConfigurationElement userRole in UserRoles)
            {
                if (userRole.UserRole.Equals(roleName) == false)
                    continue;

                concreteUserRole = userRole;
            }

            if (concreteUserRole == null)
            {
                // The new element is added only to the in-memory collection; nothing here saves
                // the configuration.
                concreteUserRole = new UserRoleConfigurationElement();
                concreteUserRole.UserRole = roleName;
                AppendUserRoleConfigurationElement(concreteUserRole);
            }

            return concreteUserRole;
        }

        private void AppendUserRoleConfigurationElement(UserRoleConfigurationElement element)
        {
            UserRoles.AddNewElement(element);
        }
    }
}
