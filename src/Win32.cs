/*
 * Wraps native registry calls from advapi32 and event calls from kernel32 behind static helpers,
 * which turn a nonzero return code from the calls they check into a RegHelperException after
 * passing the message to RegistryWrapper.Trace. Keys are addressed by raw uint handles: GetBaseKey
 * maps a root name to its predefined handle, OpenKey opens a subkey under it, and CloseKey
 * releases it. GetValueData reads raw bytes plus the type code, and the byte[] overload of
 * ConvertValueData turns them into a .NET value. SetValueData runs the reverse conversion before
 * writing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Native registry and event functions with helpers to convert registry value data
    /// </summary>
    public class Win32
    {
        /// <summary>
        /// Predefined root key handles that GetBaseKey returns and OpenKey takes as its base
        /// handle.
        /// </summary>
        internal const uint HKEY_CLASSES_ROOT = 0x80000000;
        internal const uint HKEY_CURRENT_CONFIG = 0x80000005;
        internal const uint HKEY_CURRENT_USER = 0x80000001;
        internal const uint HKEY_DYN_DATA = 0x80000006;
        internal const uint HKEY_LOCAL_MACHINE = 0x80000002;
        internal const uint HKEY_PERFORMANCE_DATA = 0x80000004;
        internal const uint HKEY_USERS = 0x80000003;
        internal const uint INFINITE = 0xFFFFFFFF;
        /// <summary>
        /// Access masks passed as samDesired to RegOpenKeyEx through OpenKey; SaveKey uses
        /// KEY_SET_VALUE.
        /// </summary>
        internal const uint KEY_ALL = 0xF003F;
        internal const uint KEY_BEST_AVAILABLE = 0;
        internal const uint KEY_CREATE_LINK = 0x20;
        internal const uint KEY_CREATE_SUB_KEYS = 0x4;
        internal const uint KEY_ENUM_SUB_KEYS = 0x8;
        internal const uint KEY_EXECUTE = 0x20019;
        internal const uint KEY_NOTIFY = 0x10;
        internal const uint KEY_QUERY_VALUE = 0x1;
        internal const uint KEY_READ = 0x20019;
        internal const uint KEY_SET_VALUE = 0x2;
        internal const uint KEY_WRITE = 0x20006;
        /// <summary>
        /// Value type codes switched on by both ConvertValueData overloads; REG_DWORD_LITTLE_ENDIAN
        /// and REG_QWORD_LITTLE_ENDIAN share values with REG_DWORD and REG_QWORD, so the switches
        /// list only the latter and those cases cover both.
        /// </summary>
        public const int REG_BINARY = 3;
        public const int REG_DWORD = 4;
        public const int REG_DWORD_BIG_ENDIAN = 5;
        public const int REG_DWORD_LITTLE_ENDIAN = 4;
        public const int REG_EXPAND_SZ = 2;
        public const int REG_FULL_RESOURCE_DESCRIPTOR = 9;
        public const int REG_LINK = 6;
        public const int REG_MULTI_SZ = 7;
        public const int REG_NONE = 0;
        /// <summary>
        /// Change filters for the dwNotifyFilter argument of RegNotifyChangeKeyValue, combinable
        /// with bitwise OR.
        /// </summary>
        internal const uint REG_NOTIFY_CHANGE_ATTRIBUTES = 2;
        internal const uint REG_NOTIFY_CHANGE_LAST_SET = 4;
        internal const uint REG_NOTIFY_CHANGE_NAME = 1;
        internal const uint REG_NOTIFY_CHANGE_SECURITY = 8;
        public const int REG_QWORD = 11;
        public const int REG_QWORD_LITTLE_ENDIAN = 11;
        public const int REG_RESOURCE_LIST = 8;
        public const int REG_RESOURCE_REQUIREMENTS_LIST = 10;
        public const int REG_SZ = 1;

        /// <summary>
        /// Handles are passed as uint in these imports, matching the uint key handles used by
        /// OpenKey and CloseKey.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject", CharSet = CharSet.Auto)]
        internal static extern int WaitForSingleObject(uint hHandle, uint dwMilliseconds);

        [DllImport("kernel32.dll", EntryPoint = "SetEvent", CharSet = CharSet.Auto)]
        internal static extern int SetEvent(uint hEvent);

        [DllImport("kernel32.dll", EntryPoint = "CreateEvent", CharSet = CharSet.Auto)]
        internal static extern uint CreateEvent(uint lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
        internal static extern int CloseHandle(uint hObject);

        /// <summary>
        /// RegSaveKey takes an IntPtr handle, so SaveKey wraps the uint handle from OpenKey.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegSaveKey", CharSet = CharSet.Auto)]
        public static extern int RegSaveKey(IntPtr hKey, string lpFile, int lpSecurityAttributes);

        [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", CharSet = CharSet.Auto)]
        internal static extern int RegCloseKey(uint hKey);

        [DllImport("advapi32.dll", EntryPoint = "RegNotifyChangeKeyValue", CharSet = CharSet.Auto)]
        internal static extern int RegNotifyChangeKeyValue(uint hKey, bool bWatchSubtree, uint dwNotifyFilter, uint hEvent, bool fAsynchronous);

        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
        internal static extern int RegOpenKeyEx(uint hKey, string lpSubKey, uint ulOptions, uint samDesired, out uint phKey);

        /// <summary>
        /// With lpData null and lpcbData zero, the call reports the needed size in lpcbData, which
        /// GetValueData relies on for its first call.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Auto)]
        internal static extern int RegQueryValueEx(uint hKey, string lpValueName, uint lpReserved, out uint lpType, byte[] lpData, ref uint lpcbData);

        /// <summary>
        /// cbData is a byte count, not a character count; SetValueData passes the full array
        /// length.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegSetValueEx", CharSet = CharSet.Auto)]
        internal static extern int RegSetValueEx(uint hKey, string lpValueName, uint Reserved, uint dwType, byte[] lpData, uint cbData);

        /// <summary>
        /// Releases a handle from OpenKey; a nonzero return code is turned into a message with the
        /// system error text, traced, and thrown as RegHelperException.
        /// </summary>
        internal static void CloseKey(uint hKey)
        {
            int nResult = RegCloseKey(hKey);
            if (nResult != 0)
            {
                Win32Exception win32Exception = new Win32Exception(nResult);
                string sMessage = "RegCloseKey failed with return code " + nResult + " - " + win32Exception.Message;
                RegistryWrapper.Trace(sMessage);
                throw new RegHelperException(sMessage);
            }
        }

        /// <summary>
        /// Decodes bytes read by GetValueData into a value chosen by type code: raw types come back
        /// as the same byte array, string types as string, DWORD types as a boxed uint and
        /// REG_MULTI_SZ as string[]; any other code throws.
        /// </summary>
        internal static object ConvertValueData(uint valueType, byte[] valueData)
        {
            StringBuilder stringBuilder;
            switch (valueType)
            {
                case REG_NONE:
                case REG_BINARY:
                case REG_RESOURCE_LIST:
                case REG_FULL_RESOURCE_DESCRIPTOR:
                case REG_RESOURCE_REQUIREMENTS_LIST:
                case REG_QWORD:
                    // REG_QWORD is not turned into a number; callers get the raw bytes.
                    return valueData;

                case REG_SZ:
                case REG_EXPAND_SZ:
                case REG_LINK:
                    try
                    {
                        stringBuilder = new StringBuilder();
                        // Data is read as UTF-16 and copying stops at the first null, so the
                        // terminator and anything after it are dropped, while data with no null is
                        // kept whole; for example the bytes 41 00 42 00 00 00 give "AB".
                        char[] achar = Encoding.Unicode.GetChars(valueData);
                        // Stop at the terminating null character
                        for (int nI = 0; nI < achar.Length && achar[nI] != 0; nI++)
                            stringBuilder.Append(achar[nI]);
                        return stringBuilder.ToString();
                    }
                    catch (Exception exception)
                    {
                        RegistryWrapper.Trace(exception.ToString());
                        throw new RegHelperException("Failed to convert data to unicode string", exception);
                    }

                // Fewer than four bytes throw and bytes past the fourth are ignored; the first
                // byte is least significant, so 78 56 34 12 gives 0x12345678, and the sum is uint,
                // so a boxed uint is returned.
                case REG_DWORD:
                    if (valueData.Length < 4)
                        throw new RegHelperException(string.Format("{0} bytes is not enough bytes for an integer", valueData.Length));
                    return valueData[0] + ((uint)valueData[1] << 8) + ((uint)valueData[2] << 16) + ((uint)valueData[3] << 24);

                case REG_DWORD_BIG_ENDIAN:
                    if (valueData.Length < 4)
                        throw new RegHelperException(string.Format("{0} bytes is not enough bytes for an integer", valueData.Length));
                    // Same length check, but the first byte is most significant: 12 34 56 78 gives
                    // 0x12345678.
                    return ((uint)valueData[0] << 24) + ((uint)valueData[1] << 16) + ((uint)valueData[2] << 8) + valueData[3];

                case REG_MULTI_SZ:
                    ArrayList arraylistStrings = new ArrayList();
                    char[] acharMulti;
                    try
                    {
                        acharMulti = Encoding.Unicode.GetChars(valueData);
                    }
                    catch (Exception exception)
                    {
                        RegistryWrapper.Trace(exception.ToString());
                        throw new RegHelperException("Failed to convert data to unicode characters", exception);
                    }
                    // Text is added to the list only when a null closes it, so empty strings from
                    // doubled nulls are skipped and trailing text with no closing null is dropped;
                    // for example "ab\0c\0\0" gives {"ab", "c"}.
                    stringBuilder = new StringBuilder();
                    // Each string is terminated by a null character
                    for (int nI = 0; nI < acharMulti.Length; nI++)
                    {
                        if (acharMulti[nI] != 0)
                        {
                            stringBuilder.Append(acharMulti[nI]);
                        }
                        else if (stringBuilder.Length > 0)
                        {
                            arraylistStrings.Add(stringBuilder.ToString());
                            // Clearing the builder lets it be reused for the next string.
                            stringBuilder.Length = 0;
                        }
                    }
                    // ToArray with a type gives a string[] rather than object[], the same type the
                    // encoding overload casts REG_MULTI_SZ data to.
                    return arraylistStrings.ToArray(typeof(string));

                default:
                    throw new RegHelperException("Unsupported registry value type " + valueType);
            }
        }

        /// <summary>
        /// Encodes a value into the byte layout for the type code, the reverse of the byte[]
        /// overload; the argument must already be byte[], string, string[] or something
        /// Convert.ToUInt32 accepts, and a failed cast is rethrown as RegHelperException naming
        /// both types, while overflow or format errors from Convert are not caught here.
        /// </summary>
        internal static byte[] ConvertValueData(uint valueType, object valueData)
        {
            try
            {
                switch (valueType)
                {
                    case REG_NONE:
                    case REG_BINARY:
                    case REG_RESOURCE_LIST:
                    case REG_FULL_RESOURCE_DESCRIPTOR:
                    case REG_RESOURCE_REQUIREMENTS_LIST:
                    case REG_QWORD:
                        return (byte[])valueData;

                    case REG_SZ:
                    case REG_EXPAND_SZ:
                    case REG_LINK:
                        // No terminating null is appended to single strings.
                        return Encoding.Unicode.GetBytes((string)valueData);

                    case REG_DWORD:
                        {
                            uint nValue = Convert.ToUInt32(valueData);
                            // Low byte first: 0x12345678 becomes 78 56 34 12.
                            return new byte[] { (byte)(nValue & 0xFF), (byte)((nValue >> 8) & 0xFF), (byte)((nValue >> 16) & 0xFF), (byte)((nValue >> 24) & 0xFF) };
                        }

                    case REG_DWORD_BIG_ENDIAN:
                        {
                            uint nValue = Convert.ToUInt32(valueData);
                            // High byte first: 0x12345678 becomes 12 34 56 78.
                            return new byte[] { (byte)((nValue >> 24) & 0xFF), (byte)((nValue >> 16) & 0xFF), (byte)((nValue >> 8) & 0xFF), (byte)(nValue & 0xFF) };
                        }

                    case REG_MULTI_SZ:
                        {
                            // Each string gets two zero bytes as its UTF-16 null, plus two more
                            // ending the list: {"ab", "c"} needs 4+2 + 2+2 + 2 = 12 bytes, and an
                            // empty array yields just the two final zero bytes.
                            string[] astrings = (string[])valueData;
                            byte[][] aabyteStrings = new byte[astrings.Length][];
                            int nTotalLength = 0;
                            for (int nI = 0; nI < astrings.Length; nI++)
                            {
                                aabyteStrings[nI] = Encoding.Unicode.GetBytes(astrings[nI]);
                                // Room for the terminating null character
                                nTotalLength += aabyteStrings[nI].Length + 2;
                            }
                            // Room for the final terminating null character
                            nTotalLength += 2;
                            byte[] abyteResult = new byte[nTotalLength];
                            int nPosition = 0;
                            for (int nI = 0; nI < aabyteStrings.Length; nI++)
                            {
                                Array.Copy(aabyteStrings[nI], 0, abyteResult, nPosition, aabyteStrings[nI].Length);
                                nPosition += aabyteStrings[nI].Length;
                                abyteResult[nPosition++] = 0;
                                abyteResult[nPosition++] = 0;
                            }
                            abyteResult[nPosition++] = 0;
                            abyteResult[nPosition++] = 0;
                            return abyteResult;
                        }

                    default:
                        throw new RegHelperException("Unsupported registry value type " + valueType);
                }
            }
            catch (InvalidCastException exception)
            {
                RegistryWrapper.Trace(exception.ToString());
                throw new RegHelperException("Failed to convert data - value type = " + valueType +
                                             ", value data type = " + valueData.GetType().Name, exception);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the full root name, so "HKEY_CURRENT_USER" works but
        /// "HKCU" or "hkey_current_user" throws.
        /// </summary>
        internal static uint GetBaseKey(string baseKeyName)
        {
            switch (baseKeyName)
            {
                case "HKEY_LOCAL_MACHINE":
                    return HKEY_LOCAL_MACHINE;
                case "HKEY_CLASSES_ROOT":
                    return HKEY_CLASSES_ROOT;
                case "HKEY_CURRENT_USER":
                    return HKEY_CURRENT_USER;
                case "HKEY_USERS":
                    return HKEY_USERS;
                case "HKEY_CURRENT_CONFIG":
                    return HKEY_CURRENT_CONFIG;
                case "HKEY_DYN_DATA":
                    return HKEY_DYN_DATA;
                case "HKEY_PERFORMANCE_DATA":
                    return HKEY_PERFORMANCE_DATA;
            }
            throw new RegHelperException("The base key \"" + baseKeyName + "\" is unknown.");
        }

        /// <summary>
        /// Reads a value in two calls: the first, with a null buffer, puts the size in bytes into
        /// nSize, and the second fills a buffer of that size; a nonzero code on either call, such
        /// as a missing value or data that grew between calls, is thrown as RegHelperException.
        /// </summary>
        internal static byte[] GetValueData(uint hKey, string valueName, out uint valueType)
        {
            uint nSize = 0;
            // First call gets the size of the data
            int nResult = RegQueryValueEx(hKey, valueName, 0, out valueType, null, ref nSize);
            if (nResult != 0)
            {
                Win32Exception win32Exception = new Win32Exception(nResult);
                string sMessage = "RegQueryValueEx failed with return code " + nResult + " - " + win32Exception.Message;
                RegistryWrapper.Trace(sMessage);
                throw new RegHelperException(sMessage);
            }
            byte[] abyteData = new byte[nSize];
            nResult = RegQueryValueEx(hKey, valueName, 0, out valueType, abyteData, ref nSize);
            if (nResult != 0)
            {
                Win32Exception win32Exception = new Win32Exception(nResult);
                string sMessage = "RegQueryValueEx failed with return code " + nResult + " - " + win32Exception.Message;
                RegistryWrapper.Trace(sMessage);
                throw new RegHelperException(sMessage);
            }
            return abyteData;
        }

        /// <summary>
        /// Opens subKeyName under an open or predefined handle with the given access mask and
        /// returns the new handle for later release with CloseKey; failure throws instead of
        /// returning a handle.
        /// </summary>
        internal static uint OpenKey(uint hBaseKey, string subKeyName, uint accessMode)
        {
            uint hKey;
            int nResult = RegOpenKeyEx(hBaseKey, subKeyName, 0, accessMode, out hKey);
            if (nResult != 0)
            {
                Win32Exception win32Exception = new Win32Exception(nResult);
                string sMessage = "RegOpenKeyEx failed with return code " + nResult + " - " + win32Exception.Message;
                RegistryWrapper.Trace(sMessage);
                throw new RegHelperException(sMessage);
            }
            return hKey;
        }

        /// <summary>
        /// Writes bytes already in registry layout, using the array length as the byte count.
        /// </summary>
        internal static void SetValueData(uint hKey, string valueName, uint valueType, byte[] valueData)
        {
            int nResult = RegSetValueEx(hKey, valueName, 0, valueType, valueData, (uint)valueData.Length);
            if (nResult != 0)
            {
                Win32Exception win32Exception = new Win32Exception(nResult);
                string sMessage = "RegSetValueEx failed with return code " + nResult + " - " + win32Exception.Message;
                RegistryWrapper.Trace(sMessage);
                throw new RegHelperException(sMessage);
            }
        }

        /// <summary>
        /// Because valueData is typed object, this overload encodes through ConvertValueData(uint,
        /// object) and hands the result to the byte[] overload; callers holding a byte[] variable
        /// bind straight to the byte[] overload and skip conversion.
        /// </summary>
        internal static void SetValueData(uint hKey, string valueName, uint valueType, object valueData)
        {
            SetValueData(hKey, valueName, valueType, ConvertValueData(valueType, valueData));
        }

        /// <summary>
        /// Splits the key's full name with RegistryHelper into root and subkey names, opens it with
        /// KEY_SET_VALUE and saves it to fileName; the handle is closed before the result check, so
        /// it is released whether the save succeeds or not, and if OpenKey throws no handle exists.
        /// </summary>
        internal static void SaveKey(RegistryKey registryKey, string fileName)
        {
            IntPtr hKey = new IntPtr((int)OpenKey(GetBaseKey(RegistryHelper.GetBaseKeyName(registryKey.Name)),
                                                  RegistryHelper.GetSubKeyName(registryKey.Name),
                                                  KEY_SET_VALUE));
            int nResult = RegSaveKey(hKey, fileName, 0);
            RegCloseKey((uint)hKey.ToInt32());
            if (nResult != 0)
            {
                Win32Exception win32Exception = new Win32Exception(nResult);
                string sMessage = "RegSaveKey failed with return code " + nResult + " - " + win32Exception.Message;
                RegistryWrapper.Trace(sMessage);
                throw new RegHelperException(sMessage);
            }
        }
    }
}
