/*
 * Holds the user role entries of a configuration section, keyed by each element's UserRole.
 * Elements can be added in code and enumerated as typed elements.
 */
using System;
using System.Collections;
using System.Linq;
using System.Configuration;
using System.Collections.Generic;

namespace DrawTools
{
    public class UserRoleConfigurationElementCollection : ConfigurationElementCollection, IEnumerable<UserRoleConfigurationElement>
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new UserRoleConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is the role name, so the base collection treats two elements with the same
            // UserRole as the same entry.
            return (element as UserRoleConfigurationElement).UserRole;
        }

        public void AddNewElement(UserRoleConfigurationElement element)
        {
            this.BaseAdd(element);
        }

        /// <summary>
        /// Hides the base non-generic enumerator. It walks indexes 0 to Count-1 lazily through
        /// BaseGet and casts each element.
        /// </summary>
        public new IEnumerator<UserRoleConfigurationElement> GetEnumerator()
        {
            foreach (ConfigurationElement element in
                (
                    from i in Enumerable.Range(0, Count)
                    select BaseGet(i)
                ))
            {
                yield return (UserRoleConfigurationElement)element;
            }
        }
    }
}
