// Stand-in for the registry and event calls of advapi32.dll and kernel32.dll, which Linux lacks.
// registry.c in this folder exports the entry points and hands each call on to the delegates that
// Register puts in its table. Keys live in Mono's Microsoft.Win32.Registry, so what RegistryKey
// writes the handles read, and the reverse. Handles are the HKEY_* values for the hives and small
// numbers for opened keys and events.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys.Stubs
{
    public static class Win32Stub
    {
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_ACCESS_DENIED = 5;
        private const int ERROR_INVALID_HANDLE = 6;
        private const int ERROR_INVALID_PARAMETER = 87;
        private const int ERROR_MORE_DATA = 234;
        private const int ERROR_KEY_DELETED = 1018;
        private const int WAIT_TIMEOUT = 0x102;
        private const int WAIT_FAILED = -1;
        private const int PollMilliseconds = 30;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegOpenKeyExProc(uint hKey, [MarshalAs(UnmanagedType.LPStr)] string sSubKey, uint nOptions, uint nAccess, IntPtr phKey);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegQueryValueExProc(uint hKey, [MarshalAs(UnmanagedType.LPStr)] string sValueName, uint nReserved, IntPtr pnType, IntPtr pData, IntPtr pnSize);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegSetValueExProc(uint hKey, [MarshalAs(UnmanagedType.LPStr)] string sValueName, uint nReserved, uint nType, IntPtr pData, uint nSize);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int HandleProc(uint hHandle);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RegNotifyProc(uint hKey, int bWatchSubtree, uint nFilter, uint hEvent, int bAsynchronous);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint CreateEventProc(uint nAttributes, int bManualReset, int bInitialState, [MarshalAs(UnmanagedType.LPStr)] string sName);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int WaitProc(uint hHandle, uint nMilliseconds);

        // Kept in static fields so the collector never frees what the native table points at.
        private static readonly Delegate[] s_adelegates =
        {
            new RegOpenKeyExProc(RegOpenKeyEx),
            new RegQueryValueExProc(RegQueryValueEx),
            new RegSetValueExProc(RegSetValueEx),
            new HandleProc(RegCloseKey),
            new RegNotifyProc(RegNotifyChangeKeyValue),
            new CreateEventProc(CreateEvent),
            new HandleProc(SetEvent),
            new WaitProc(WaitForSingleObject),
            new HandleProc(CloseHandle),
        };

        private static readonly object s_oLock = new object();
        private static readonly Dictionary<uint, KeyHandle> s_dictKeys = new Dictionary<uint, KeyHandle>();
        private static readonly Dictionary<uint, EventWaitHandle> s_dictEvents = new Dictionary<uint, EventWaitHandle>();
        private static uint s_nLastHandle;

        /// <summary>
        /// Called by registry.c: fills its table of function pointers in the order of the delegates.
        /// </summary>
        public static void Register(IntPtr pTable)
        {
            for (int nI = 0; nI < s_adelegates.Length; nI++)
                Marshal.WriteIntPtr(pTable, nI * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(s_adelegates[nI]));
        }

        /// <summary>
        /// An opened key is kept by its hive and path and opened anew for each call: Mono shares one
        /// handler between the RegistryKey objects of a path, and closing any of them drops it.
        /// </summary>
        private class KeyHandle
        {
            public RegistryKey Hive;
            public string SubKey;
            public bool Writable;

            public RegistryKey Open()
            {
                return SubKey.Length == 0 ? Hive : Hive.OpenSubKey(SubKey, Writable);
            }
        }

        private static RegistryKey Hive(uint hKey)
        {
            switch (hKey)
            {
                case 0x80000000: return Registry.ClassesRoot;
                case 0x80000001: return Registry.CurrentUser;
                case 0x80000002: return Registry.LocalMachine;
                case 0x80000003: return Registry.Users;
                case 0x80000004: return Registry.PerformanceData;
                case 0x80000005: return Registry.CurrentConfig;
            }
            return null;
        }

        private static KeyHandle Handle(uint hKey)
        {
            lock (s_oLock)
            {
                KeyHandle keyhandle;
                if (!s_dictKeys.TryGetValue(hKey, out keyhandle) && Hive(hKey) != null)
                    s_dictKeys[hKey] = keyhandle = new KeyHandle { Hive = Hive(hKey), SubKey = string.Empty, Writable = true };
                return keyhandle;
            }
        }

        private static uint NewHandle()
        {
            return ++s_nLastHandle;
        }

        /// <summary>
        /// nOptions is ignored, and no access check is made at open: Windows checks the requested
        /// rights against the key's security here, while this stub only records whether to open
        /// writable.
        /// </summary>
        private static int RegOpenKeyEx(uint hKey, string sSubKey, uint nOptions, uint nAccess, IntPtr phKey)
        {
            KeyHandle keyhandleBase = Handle(hKey);
            if (keyhandleBase == null)
                return ERROR_INVALID_HANDLE;
            KeyHandle keyhandle = new KeyHandle();
            keyhandle.Hive = keyhandleBase.Hive;
            keyhandle.SubKey = string.IsNullOrEmpty(sSubKey) ? keyhandleBase.SubKey
                : keyhandleBase.SubKey.Length == 0 ? sSubKey : keyhandleBase.SubKey + "\\" + sSubKey;
            // KEY_SET_VALUE or KEY_CREATE_SUB_KEYS ask for a writable key.
            keyhandle.Writable = (nAccess & 0x6) != 0;
            if (keyhandle.Open() == null)
                return ERROR_FILE_NOT_FOUND;
            lock (s_oLock)
            {
                uint hNew = NewHandle();
                s_dictKeys[hNew] = keyhandle;
                Marshal.WriteInt32(phKey, (int)hNew);
            }
            return ERROR_SUCCESS;
        }

        private static int RegCloseKey(uint hKey)
        {
            if (Hive(hKey) != null)
                return ERROR_SUCCESS;
            lock (s_oLock)
                return s_dictKeys.Remove(hKey) ? ERROR_SUCCESS : ERROR_INVALID_HANDLE;
        }

        /// <summary>
        /// The key of a handle, or the error for an unknown handle or a deleted key.
        /// </summary>
        private static int Key(uint hKey, out RegistryKey registryKey)
        {
            KeyHandle keyhandle = Handle(hKey);
            registryKey = keyhandle == null ? null : keyhandle.Open();
            return keyhandle == null ? ERROR_INVALID_HANDLE : registryKey == null ? ERROR_KEY_DELETED : ERROR_SUCCESS;
        }

        /// <summary>
        /// The value as Windows keeps its bytes, with its type code.
        /// </summary>
        private static byte[] ToBytes(RegistryKey registryKey, string sValueName, out uint nType)
        {
            object oValue = registryKey.GetValue(sValueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            nType = 3;
            if (oValue == null)
                return null;
            switch (registryKey.GetValueKind(sValueName))
            {
                case RegistryValueKind.String:
                    nType = 1;
                    return Encoding.Unicode.GetBytes((string)oValue + "\0");
                case RegistryValueKind.ExpandString:
                    nType = 2;
                    return Encoding.Unicode.GetBytes((string)oValue + "\0");
                case RegistryValueKind.MultiString:
                    nType = 7;
                    StringBuilder sb = new StringBuilder();
                    foreach (string s in (string[])oValue)
                        sb.Append(s).Append('\0');
                    return Encoding.Unicode.GetBytes(sb.Append('\0').ToString());
                case RegistryValueKind.DWord:
                    nType = 4;
                    return BitConverter.GetBytes(Convert.ToInt32(oValue));
                case RegistryValueKind.QWord:
                    nType = 11;
                    return BitConverter.GetBytes(Convert.ToInt64(oValue));
            }
            // A value that Mono reports as Binary, or as a kind not listed above, falls through
            // with type 3. Windows reports the type a value was stored with, so values written
            // here as type 0, 5, 6, 8, 9 or 10 read back as type 3.
            return (byte[])oValue;
        }

        private static int RegQueryValueEx(uint hKey, string sValueName, uint nReserved, IntPtr pnType, IntPtr pData, IntPtr pnSize)
        {
            RegistryKey registryKey;
            int nResult = Key(hKey, out registryKey);
            if (nResult != ERROR_SUCCESS)
                return nResult;
            uint nType;
            byte[] abyteData = ToBytes(registryKey, sValueName ?? string.Empty, out nType);
            if (abyteData == null)
                return ERROR_FILE_NOT_FOUND;
            if (pnType != IntPtr.Zero)
                Marshal.WriteInt32(pnType, (int)nType);
            int nSize = pnSize == IntPtr.Zero ? 0 : Marshal.ReadInt32(pnSize);
            if (pnSize != IntPtr.Zero)
                Marshal.WriteInt32(pnSize, abyteData.Length);
            if (pData == IntPtr.Zero)
                return ERROR_SUCCESS;
            if ((uint)nSize < abyteData.Length)
                return ERROR_MORE_DATA;
            Marshal.Copy(abyteData, 0, pData, abyteData.Length);
            return ERROR_SUCCESS;
        }

        private static string ToText(byte[] abyteData)
        {
            string sText = Encoding.Unicode.GetString(abyteData);
            int nEnd = sText.IndexOf('\0');
            return nEnd < 0 ? sText : sText.Substring(0, nEnd);
        }

        private static int RegSetValueEx(uint hKey, string sValueName, uint nReserved, uint nType, IntPtr pData, uint nSize)
        {
            RegistryKey registryKey;
            int nResult = Key(hKey, out registryKey);
            if (nResult != ERROR_SUCCESS)
                return nResult;
            byte[] abyteData = new byte[nSize];
            if (nSize > 0)
                Marshal.Copy(pData, abyteData, 0, (int)nSize);
            sValueName = sValueName ?? string.Empty;
            try
            {
                switch (nType)
                {
                    case 1:
                        registryKey.SetValue(sValueName, ToText(abyteData), RegistryValueKind.String);
                        break;
                    case 2:
                        registryKey.SetValue(sValueName, ToText(abyteData), RegistryValueKind.ExpandString);
                        break;
                    case 7:
                        List<string> lstStrings = new List<string>(Encoding.Unicode.GetString(abyteData).Split('\0'));
                        while (lstStrings.Count > 0 && lstStrings[lstStrings.Count - 1].Length == 0)
                            lstStrings.RemoveAt(lstStrings.Count - 1);
                        registryKey.SetValue(sValueName, lstStrings.ToArray(), RegistryValueKind.MultiString);
                        break;
                    case 4:
                        if (nSize != 4)
                            return ERROR_INVALID_PARAMETER;
                        registryKey.SetValue(sValueName, BitConverter.ToInt32(abyteData, 0), RegistryValueKind.DWord);
                        break;
                    case 11:
                        if (nSize != 8)
                            return ERROR_INVALID_PARAMETER;
                        registryKey.SetValue(sValueName, BitConverter.ToInt64(abyteData, 0), RegistryValueKind.QWord);
                        break;
                    default:
                        // Binary, and the types Mono cannot hold (0, 5, 6, 8, 9, 10), as binary.
                        registryKey.SetValue(sValueName, abyteData, RegistryValueKind.Binary);
                        break;
                }
            }
            catch (UnauthorizedAccessException)
            {
                return ERROR_ACCESS_DENIED;
            }
            return ERROR_SUCCESS;
        }

        /// <summary>
        /// What a watch compares: the values and sub keys of the key, and of its sub keys for a
        /// subtree; a key that can no longer be read gives null.
        /// </summary>
        private static string Snapshot(RegistryKey registryKey, bool bWatchSubtree)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (string sValueName in registryKey.GetValueNames())
                {
                    uint nType;
                    sb.Append(sValueName).Append('=').Append(Convert.ToBase64String(ToBytes(registryKey, sValueName, out nType) ?? new byte[0])).Append(nType).Append('\n');
                }
                foreach (string sSubKeyName in registryKey.GetSubKeyNames())
                {
                    sb.Append('[').Append(sSubKeyName).Append("]\n");
                    if (bWatchSubtree)
                        using (RegistryKey registryKeySub = registryKey.OpenSubKey(sSubKeyName))
                            sb.Append(registryKeySub == null ? null : Snapshot(registryKeySub, true)).Append("[end]\n");
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// nFilter is ignored, so any change to a value or sub key signals, whereas Windows signals
        /// only for the kinds of change the filter selects. Changes are found by comparing
        /// snapshots every 30 ms, so a change undone between two polls is missed, which Windows
        /// would report.
        /// </summary>
        private static int RegNotifyChangeKeyValue(uint hKey, int bWatchSubtree, uint nFilter, uint hEvent, int bAsynchronous)
        {
            KeyHandle keyhandle = Handle(hKey);
            EventWaitHandle eventwaithandle = Event(hEvent);
            if (keyhandle == null || (bAsynchronous != 0 && eventwaithandle == null))
                return ERROR_INVALID_HANDLE;
            string sBefore = Snapshot(keyhandle.Open(), bWatchSubtree != 0);
            ThreadStart threadstartPoll = delegate
            {
                // One notification: polls until the key changes or its handle is closed.
                while (Handle(hKey) == keyhandle)
                {
                    Thread.Sleep(PollMilliseconds);
                    if (Snapshot(keyhandle.Open(), bWatchSubtree != 0) != sBefore)
                    {
                        // Under the lock of CloseHandle: a key or event closed meanwhile gets no signal.
                        lock (s_oLock)
                            if (eventwaithandle != null && Handle(hKey) == keyhandle && Event(hEvent) == eventwaithandle)
                                eventwaithandle.Set();
                        return;
                    }
                }
            };
            if (bAsynchronous == 0)
            {
                threadstartPoll();
                return ERROR_SUCCESS;
            }
            Thread thread = new Thread(threadstartPoll);
            thread.IsBackground = true;
            thread.Start();
            return ERROR_SUCCESS;
        }

        /// <summary>
        /// nAttributes and sName are ignored, so each call makes a new unnamed event, never shared
        /// by name as a named Windows event is.
        /// </summary>
        private static uint CreateEvent(uint nAttributes, int bManualReset, int bInitialState, string sName)
        {
            EventWaitHandle eventwaithandle = new EventWaitHandle(bInitialState != 0,
                bManualReset != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset);
            lock (s_oLock)
            {
                uint hEvent = NewHandle();
                s_dictEvents[hEvent] = eventwaithandle;
                return hEvent;
            }
        }

        private static EventWaitHandle Event(uint hEvent)
        {
            EventWaitHandle eventwaithandle;
            lock (s_oLock)
                s_dictEvents.TryGetValue(hEvent, out eventwaithandle);
            return eventwaithandle;
        }

        private static int SetEvent(uint hEvent)
        {
            EventWaitHandle eventwaithandle = Event(hEvent);
            return eventwaithandle != null && eventwaithandle.Set() ? 1 : 0;
        }

        /// <summary>
        /// Only handles from CreateEvent can be waited on here, and any other value gives
        /// WAIT_FAILED, whereas Windows also waits on threads, processes and other objects.
        /// </summary>
        private static int WaitForSingleObject(uint hHandle, uint nMilliseconds)
        {
            EventWaitHandle eventwaithandle = Event(hHandle);
            if (eventwaithandle == null)
                return WAIT_FAILED;
            return eventwaithandle.WaitOne(nMilliseconds == uint.MaxValue ? Timeout.Infinite : (int)Math.Min((long)nMilliseconds, int.MaxValue))
                ? 0 : WAIT_TIMEOUT;
        }

        /// <summary>
        /// Closes only event handles and returns 0 for any other, whereas Windows CloseHandle also
        /// closes thread, file and other handles.
        /// </summary>
        private static int CloseHandle(uint hObject)
        {
            lock (s_oLock)
            {
                EventWaitHandle eventwaithandle;
                if (!s_dictEvents.TryGetValue(hObject, out eventwaithandle))
                    return 0;
                s_dictEvents.Remove(hObject);
                eventwaithandle.Close();
                return 1;
            }
        }
    }
}
