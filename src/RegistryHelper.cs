/*
 * Works with Windows registry keys named by full paths such as HKEY_CURRENT_USER\Software\App.
 * Regex helpers split a path into its root name, the subkey path after the first backslash, and
 * the parent path before the last backslash. OpenBaseKey maps the root name to a Registry root
 * key, and the open and create methods combine these parts. RenameKey copies a subtree through XML
 * export and import and then deletes the old subtree. QueryValue and SetValue go through raw Win32
 * handles instead of RegistryKey. Most failures are traced and rethrown as RegHelperException.
 */
using System;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Xml;

namespace Quest.Compare.General.Sys
{
    public class RegistryHelper
    {
        /// <summary>
        /// Returns null for a bare root name such as HKEY_USERS, because there is no subkey part to
        /// create. The returned key is open, and the caller must dispose it.
        /// </summary>
        public static RegistryKey CreateKey(string keyName)
        {
            try
            {
                if (RegistryWrapper.TraceEnabled)
                    RegistryWrapper.Trace("Creating key " + keyName);

                string baseKeyName = GetBaseKeyName(keyName);
                string subKeyName = GetSubKeyName(keyName);
                if (subKeyName != null && subKeyName.Length > 0)
                    using (RegistryKey baseKey = OpenBaseKey(baseKeyName))
                        return baseKey.CreateSubKey(subKeyName);
                else
                    return null;
            }
            catch (RegHelperException)
            {
                // A RegHelperException already raised by the helpers is passed on unchanged, so it
                // is not wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                RegistryWrapper.Trace(ex.ToString());
                // Any other error is traced and wrapped, with the original exception kept as the
                // inner exception.
                throw new RegHelperException(ex.Message, ex);
            }
        }

        public static string GetBaseKeyName(string keyName)
        {
            try
            {
                // Matches from the start up to the first backslash: HKEY_CURRENT_USER\Software\App
                // gives HKEY_CURRENT_USER, and an input with no backslash comes back whole.
                string baseKeyName = new Regex(@"[^\\]*").Match(keyName).Value;
                if (RegistryWrapper.TraceEnabled)
                    RegistryWrapper.Trace("Base key name of " + keyName + " is " + baseKeyName);

                return baseKeyName;
            }
            catch (Exception ex)
            {
                RegistryWrapper.Trace(ex.ToString());
                throw new RegHelperException(ex.Message, ex);
            }
        }

        public static string GetParentKeyName(string keyName)
        {
            try
            {
                // The greedy .* followed by a lookahead for a backslash stops at the last
                // backslash: HKEY_CURRENT_USER\Software\App gives HKEY_CURRENT_USER\Software. With
                // no backslash the match fails and the result is an empty string.
                string parentKeyName = new Regex(@".*(?=\\.*$)").Match(keyName).Value;
                if (RegistryWrapper.TraceEnabled)
                    RegistryWrapper.Trace("Parent key name of " + keyName + " is " + parentKeyName);

                return parentKeyName;
            }
            catch (Exception ex)
            {
                RegistryWrapper.Trace(ex.ToString());
                throw new RegHelperException(ex.Message, ex);
            }
        }

        public static string GetSubKeyName(string keyName)
        {
            try
            {
                // The lookbehind first succeeds just after the first backslash, so
                // HKEY_CURRENT_USER\Software\App gives Software\App. With no backslash the result
                // is an empty string, not null.
                string subKeyName = new Regex(@"(?<=\\).*").Match(keyName).Value;
                if (RegistryWrapper.TraceEnabled)
                    RegistryWrapper.Trace("Subkey name of " + keyName + " is " + subKeyName);

                return subKeyName;
            }
            catch (Exception ex)
            {
                RegistryWrapper.Trace(ex.ToString());
                throw new RegHelperException(ex.Message, ex);
            }
        }

        public static RegistryKey OpenBaseKey(RegistryKey registryKey)
        {
            // Uses only the root part of the key's full Name.
            return OpenBaseKey(GetBaseKeyName(registryKey.Name));
        }

        public static RegistryKey OpenBaseKey(string baseKeyName)
        {
            // The match is exact and case-sensitive, so lowercase names or abbreviations such as
            // HKLM, and an empty name, all reach the default and throw.
            switch (baseKeyName)
            {
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "HKEY_CURRENT_USER":
                    return Registry.CurrentUser;
                case "HKEY_USERS":
                    return Registry.Users;
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                case "HKEY_PERFORMANCE_DATA":
                    return Registry.PerformanceData;
                default:
                    if (RegistryWrapper.TraceEnabled)
                        RegistryWrapper.Trace("Unknown base key " + baseKeyName);

                    throw new RegHelperException("The base key \"" + baseKeyName + "\" is unknown.");
            }
        }

        /// <summary>
        /// Opens read-only. OpenSubKey returns null when the subkey does not exist, and a bare root
        /// name returns the root key itself.
        /// </summary>
        public static RegistryKey OpenKey(string keyName)
        {
            try
            {
                if (RegistryWrapper.TraceEnabled)
                    RegistryWrapper.Trace("Opening key " + keyName);

                string baseKeyName = GetBaseKeyName(keyName);
                string subKeyName = GetSubKeyName(keyName);
                if (subKeyName != null && subKeyName.Length > 0)
                    using (RegistryKey baseKey = OpenBaseKey(baseKeyName))
                        return baseKey.OpenSubKey(subKeyName);
                else
                    return OpenBaseKey(baseKeyName);
            }
            catch (RegHelperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                RegistryWrapper.Trace(ex.ToString());
                throw new RegHelperException(ex.Message, ex);
            }
        }

        /// <summary>
        /// The writable flag is applied only to subkeys; a bare root name returns the root key
        /// whatever the flag is.
        /// </summary>
        public static RegistryKey OpenKey(string keyName, bool writable)
        {
            try
            {
                if (RegistryWrapper.TraceEnabled)
                    RegistryWrapper.Trace("Opening key " + keyName + ", writable " + writable);

                string baseKeyName = GetBaseKeyName(keyName);
                string subKeyName = GetSubKeyName(keyName);

                if (subKeyName != null && subKeyName.Length > 0)
                {
                    using (RegistryKey baseKey = OpenBaseKey(baseKeyName))
                        return baseKey.OpenSubKey(subKeyName, writable);
                }
                else
                    return OpenBaseKey(baseKeyName);
            }
            catch (RegHelperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                RegistryWrapper.Trace(ex.ToString());
                throw new RegHelperException(ex.Message, ex);
            }
        }

        public static RegistryKey OpenParentKey(RegistryKey registryKey)
        {
            if (RegistryWrapper.TraceEnabled)
                RegistryWrapper.Trace("Opening parent key of " + registryKey.Name);

            // For a key directly under a root, such as HKEY_USERS\X, the parent name is
            // HKEY_USERS. A root key's own name has no backslash, so its parent name is empty and
            // OpenBaseKey throws.
            return OpenKey(GetParentKeyName(registryKey.Name));
        }

        public static RegistryKey OpenParentKey(RegistryKey registryKey, bool writable)
        {
            if (RegistryWrapper.TraceEnabled)
                RegistryWrapper.Trace("Opening parent key of " + registryKey.Name + ", writable " + writable);

            return OpenKey(GetParentKeyName(registryKey.Name), writable);
        }

        /// <summary>
        /// Uses a Win32 handle opened with query rights only. No catch wraps errors here, so they
        /// reach the caller as raised.
        /// </summary>
        public static object QueryValue(string keyName, string valueName, out int valueType)
        {
            if (RegistryWrapper.TraceEnabled)
                RegistryWrapper.Trace("Querying key " + keyName + ", value " + valueName);

            uint registryKeyHandle = 0;
            try
            {
                registryKeyHandle = Win32.OpenKey(Win32.GetBaseKey(GetBaseKeyName(keyName)), GetSubKeyName(keyName), Win32.KEY_QUERY_VALUE);
                uint type;
                byte[] data = Win32.GetValueData(registryKeyHandle, valueName, out type);
                valueType = (int)type;
                return Win32.ConvertValueData(type, data);
            }
            finally
            {
                // A handle of 0 means the open never succeeded, so only an opened handle is
                // closed.
                if (registryKeyHandle != 0)
                    Win32.CloseKey(registryKeyHandle);
            }
        }

        /// <summary>
        /// Renames by copy and delete: it exports the subtree to XML, rewrites every key/name
        /// element, imports the result under the new name, and then removes the old subtree.
        /// </summary>
        public static void RenameKey(RegistryKey registryKey, string newKeyName)
        {
            try
            {
                if (RegistryWrapper.TraceEnabled)
                    RegistryWrapper.Trace("Renaming key " + registryKey.Name + " to " + newKeyName);

                string exportedKey = RegistryXmlExporter.Export(registryKey);

                System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                xml.LoadXml(exportedKey);

                System.Xml.XmlNodeList keyNameNodes = xml.SelectNodes("//key/name");
                foreach (System.Xml.XmlElement keyNameElement in keyNameNodes)
                {
                    // Plain substring replacement on each full key name: renaming
                    // HKEY_CURRENT_USER\A to HKEY_CURRENT_USER\B turns HKEY_CURRENT_USER\A\C into
                    // HKEY_CURRENT_USER\B\C.
                    keyNameElement.InnerText = keyNameElement.InnerText.Replace(registryKey.Name, newKeyName);
                }

                // The import runs before the delete, so if the import throws, the old subtree is
                // still in place.
                RegistryXmlImporter.Import(xml.OuterXml);

                using (RegistryKey parentKey = OpenParentKey(registryKey, true))
                {
                    // Strips the parent name and the backslash after it: parent
                    // HKEY_CURRENT_USER\Software and key HKEY_CURRENT_USER\Software\App give App.
                    string subKeyName = registryKey.Name.Substring(parentKey.Name.Length + 1);
                    parentKey.DeleteSubKeyTree(subKeyName);
                }
            }
            catch (RegHelperException)
            {
                throw;
            }
            catch (Exception ex)
            {
                RegistryWrapper.Trace(ex.ToString());
                throw new RegHelperException(ex.Message, ex);
            }
        }

        public static void RenameKey(string oldKeyName, string newKeyName)
        {
            if (RegistryWrapper.TraceEnabled)
                RegistryWrapper.Trace("Renaming key " + oldKeyName + " to " + newKeyName);

            // The key is opened writable and disposed once the rename finishes or throws.
            using (RegistryKey registryKey = OpenKey(oldKeyName, true))
                RenameKey(registryKey, newKeyName);
        }

        /// <summary>
        /// The RegistryValueKind is passed as its numeric code. The handle has set-value rights
        /// only and is closed in the finally block.
        /// </summary>
        public static void SetValue(string keyName, string valueName, RegistryValueKind valueType, object valueData)
        {
            if (RegistryWrapper.TraceEnabled)
                RegistryWrapper.Trace("Setting key " + keyName + ", value " + valueName);

            uint registryKeyHandle = 0;
            try
            {
                registryKeyHandle = Win32.OpenKey(Win32.GetBaseKey(GetBaseKeyName(keyName)), GetSubKeyName(keyName), Win32.KEY_SET_VALUE);
                Win32.SetValueData(registryKeyHandle, valueName, (uint)valueType, valueData);
            }
            finally
            {
                if (registryKeyHandle != 0)
                    Win32.CloseKey(registryKeyHandle);
            }
        }

    }
}
