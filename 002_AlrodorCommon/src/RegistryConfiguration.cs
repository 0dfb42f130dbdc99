using Alrodor.Attributes;
using Alrodor.Common.Interfaces;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Alrodor.Common
{
    /// <summary>
    /// This is an implementation of the IPersistConfiguration interface that uses the Registry to store the configuration
    /// information.
    /// </summary>
    public class RegistryConfiguration: IPersistConfiguration
    {
        /// <summary>
        /// This is the name of the sub-key under the root to where the Configuration settings are persisted.
        /// </summary>
        public String SubKey { get; set; }

        /// <summary>
        /// This is the root registry key under which the Subkey property specifies where to persist configuration
        /// settings.
        /// </summary>
        public RegistryKey Root { get; set; }

        /// <summary>
        /// This function tells whether the registry key specified in the Root/SubKey combination exists
        /// in the registry.
        /// </summary>
        public Boolean KeyExists => OpenKey() != null;

        /// <inheritdoc />
        /// <param name="root">The registry root under which to persist configuration settings (e.g. CurrentUser).</param>
        /// <param name="subKey">The key (under the root) under which to persist configuration settings (e.g. "software/someapp").</param>
        public RegistryConfiguration(RegistryKey root, String subKey)
        {
            Root = root;
            SubKey = subKey;
        }

        /// <inheritdoc />
        /// <param name="subKey">The key (under the current user registry branch) under which to persist configuration settings (e.g. "software/someapp").</param>
        /// <param name="copyFromLocalMachine">An indication of whether or not the settings from the same model (the subKey parameter) in the LOCAL_MACHINE
        /// registry branch should be used to populate this current model's settings.</param>
        public RegistryConfiguration(String subKey, Boolean copyFromLocalMachine)
        {
            SubKey = subKey;
            // This constructor always persists under CurrentUser. LocalMachine is only read, and
            // only for seeding.
            Root = Registry.CurrentUser;

            // The machine-wide settings only seed a user who has no key of their own yet. Once the
            // CurrentUser key exists, later constructions leave it alone, even if the LocalMachine
            // values change.
            if (copyFromLocalMachine && !KeyExists)
            {
                var localKey = Registry.LocalMachine.OpenSubKey(subKey, false);
                if (localKey != null)
                {
                    // This reads into the properties of the runtime type, which can be a derived
                    // settings class. SaveConfig then writes them under CurrentUser, creating the
                    // key there.
                    LoadConfig(localKey);
                    SaveConfig();
                }
            }
        }

        /// <inheritdoc />
        /// <param name="subKey">The key (under the current user registry branch) under which to persist configuration settings (e.g. "software/someapp").</param>
        public RegistryConfiguration(String subKey) : this(subKey, false)
        {
            
        }

        /// <inheritdoc />
        public void LoadConfig()
        {
            using (var key = OpenKey())
                LoadConfig(key);
        }

        /// <inheritdoc />
        public void SaveConfig()
        {
            // Saving creates the subkey on first use.
            using (var key = OpenKey(true))
                SaveConfig(key);
        }

        /// <summary>
        /// This function opens the subkey to work with (by calling OpenSubKey).
        /// </summary>
        /// <returns></returns>
        private RegistryKey OpenKey()
        {
            return OpenKey(false);
        }

        /// <summary>
        /// This function opens the subkey to work with (by calling OpenSubKey).
        /// </summary>
        /// <param name="writeable">An indication of whether or not the key should be opened in a writeable mode.</param>
        /// <returns></returns>
        private RegistryKey OpenKey(Boolean writeable)
        {
            var key = Root.OpenSubKey(SubKey, writeable);
            // Only a writeable open creates a missing key. A read-only open returns null when the
            // key is absent, and KeyExists depends on that.
            if (key == null && writeable)
                key = Root.CreateSubKey(SubKey);
            return key;
        }

        /// <summary>
        /// This function gets a string value, applying the special rules for null values supporting the initialization of
        /// empty strings.
        /// </summary>
        /// <param name="key">The registry key from which to load the value.</param>
        /// <param name="attribute">The ConfigItemAttribute that contains the default value.</param>
        /// <param name="propertyName">The name of the property by which to access the value.</param>
        /// <returns></returns>
        private static String GetStringValue(RegistryKey key, Attribute attribute, String propertyName)
        {
            var defValue = GetDefaultValue(attribute) as String;
            // An empty default counts as no default. A missing value then yields null, and the
            // property keeps its current value instead of being set to an empty string.
            return String.IsNullOrEmpty(defValue) ? (String)key.GetValue(propertyName) : (String)key.GetValue(propertyName, defValue);
        }

        private static Object GetDefaultValue(Attribute attribute)
        {
            Object retVal = null;
            if (attribute is ConfigItemAttribute)
            {
                var item = (ConfigItemAttribute)attribute;
                retVal = item.DefaultValue;
            }
            return retVal;
        }

        /// <summary>
        /// This function loads the configuration given a specifc registry key in which to load it from.
        /// </summary>
        /// <param name="key">The registry key containing the persisted configuration information.</param>
        private void LoadConfig(RegistryKey key)
        {
            // Get the definition for the class represented by this instance.
            var classType = GetType();

            // Iterate through the properties and load the persisted settings, using the rules
            // specified as a ConfigItemAttribute attached to the property.
            foreach (var info in classType.GetProperties())
            {
                // Passing false ignores attributes inherited from a base declaration of the
                // property. Only public properties are visited.
                foreach (Attribute attribut in info.GetCustomAttributes(false))
                {
                    if (attribut is ConfigItemAttribute)
                    {
                        var configItem = (ConfigItemAttribute)attribut;
                        // The name "(Default)" becomes null, which the registry API takes as the
                        // key's unnamed default value.
                        var propName = configItem.Name != "(Default)" ? configItem.Name : null;

                        // Properties are matched by exact type name. Any other type, including
                        // nullable versions of these, is skipped on both load and save.
                        switch (info.PropertyType.ToString())
                        {
                            case "System.String":
                                // Alright, if we're told to load a string, we MUST attempt it.
                                // However, in order to initialize an empty string in the registry,
                                // we need to do some pretty strange stuff.

                                // Initialize the value to empty/null and only permit setting the configuration
                                // if we can retrieve an actual string value from the registry.
                                var sValue = GetStringValue(key, attribut, propName);

                                // Without a stored value or a non-empty default, the property
                                // keeps whatever value it held before loading.
                                if (sValue != null)
                                    info.SetValue(this, sValue, null);
                                break;
                            case "System.Int32":

                                // Check for a default value and attempt to get the value
                                // from the registry, defaulting to the default value retrieved.
                                var defValue = GetDefaultValue(attribut);
                                // SetValue stores an Int32 as a DWORD, which GetValue returns
                                // boxed as Int32. The default value must also be an Int32, or the
                                // cast below throws.
                                var iValue = defValue == null ? key.GetValue(propName) : key.GetValue(propName, defValue);

                                // Only bother with the rest of the processing if we got a value from
                                // the registry.
                                if (iValue != null)
                                    info.SetValue(this, (Int32)iValue, null);
                                break;
                            case "System.Single":

                                // Get the configuration value from the registry or its default if it wasn't found.
                                var fValueStr = GetStringValue(key, attribut, propName);

                                // Only bother with the rest of the processing if we got a value from
                                // the registry.
                                if (fValueStr != null)
                                {
                                    // Singles, doubles and dates are written as text using the
                                    // current culture. They are parsed back with the current
                                    // culture too, so loading must run under the same culture as
                                    // saving. For example, "1,5" saved under a comma-decimal
                                    // culture does not read back as 1.5 under an invariant one.
                                    var fValue = Convert.ToSingle(fValueStr, CultureInfo.CurrentCulture);
                                    info.SetValue(this, fValue, null);
                                }
                                break;
                            case "System.Double":

                                // Get the configuration value from the registry or its default if it wasn't found.
                                var dValueStr = GetStringValue(key, attribut, propName);

                                // Only bother with the rest of the processing if we got a value from
                                // the registry.
                                if (dValueStr != null)
                                {
                                    var dValue = Convert.ToDouble(dValueStr, CultureInfo.CurrentCulture);
                                    info.SetValue(this, dValue, null);
                                }
                                break;
                            case "System.DateTime":

                                // Get the configuration value from the registry or its default if it wasn't found.
                                var dtValueStr = GetStringValue(key, attribut, propName);

                                // Only bother with the rest of the processing if we got a value from
                                // the registry.
                                if (dtValueStr != null)
                                {
                                    // The saved text comes from the default DateTime string, which
                                    // keeps whole seconds only. A value of 12:00:00.750 loads back
                                    // as 12:00:00.
                                    var dtValue = DateTime.Parse(dtValueStr, CultureInfo.CurrentCulture);
                                    info.SetValue(this, dtValue, null);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function saves the current configuration to the current user's registry (or other root) key path
        /// specified using the properties of this instance.
        /// </summary>
        /// <param name="key">The registry key into which to save the configuration information.</param>
        private void SaveConfig(RegistryKey key)
        {
            // Get the definition for the class represented by this instance.
            var classType = GetType();

            // Iterate through the properties and save the settings, using the rules
            // specified as a ConfigItemAttribute attached to the property.
            foreach (var info in classType.GetProperties())
            {
                foreach (Attribute attribut in info.GetCustomAttributes(false))
                {
                    if (attribut is ConfigItemAttribute)
                    {
                        var configItem = (ConfigItemAttribute)attribut;
                        var propName = configItem.Name != "(Default)" ? configItem.Name : null;

                        switch (info.PropertyType.ToString())
                        {
                            case "System.String":
                                var sValue = (String)info.GetValue(this, null);
                                // A null string is not written, so any value already stored under
                                // that name stays. An empty string is written as empty.
                                if (sValue != null)
                                    key.SetValue(propName, sValue);
                                break;
                            case "System.Int32":
                                var iValue = (Int32)info.GetValue(this, null);
                                key.SetValue(propName, iValue);
                                break;
                            case "System.Single":
                                var fValue = (Single)info.GetValue(this, null);
                                key.SetValue(propName, fValue);
                                break;
                            case "System.Double":
                                var dValue = (Double)info.GetValue(this, null);
                                key.SetValue(propName, dValue);
                                break;
                            case "System.DateTime":
                                var dtValue = (DateTime)info.GetValue(this, null);
                                key.SetValue(propName, dtValue);
                                break;
                        }
                    }
                }
            }
        }
    }
}
