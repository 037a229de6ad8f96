using System;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys
{
  	/// <summary> Reads and writes registry keys and values given by their full key text </summary>
  public class RegistryHelperA
  {
    /// <summary> 
    ///   Returns the value of value name in registry key
    /// </summary>
    /// <param name="Key">registry key</param>
    /// <param name="ValueName">required value name</param>
    public static object GetValue(string Key, string ValueName)
    {
      // Key must look like "HKEY_CURRENT_USER\Sub\Path"; the text before the first backslash picks
      // the hive.
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key));

      if(reg == null)
      {
        throw new ApplicationException("Wrong registry key '" + Key + "'");
      }

      // A key that has no values at all is reported as a bad value name, before any lookup by name
      // is tried.
      if(reg.ValueCount == 0)
      {
        reg.Close();
        throw new ApplicationException("Wrong value name '" + ValueName + "'");
      }
      
      // The value is returned as its string form, binary and multi-string values as their data;
      // a missing value name is a wrong value name too.
      object val = reg.GetValue(ValueName);
      reg.Close();
      if(val == null)
      {
        throw new ApplicationException("Wrong value name '" + ValueName + "'");
      }

      return (val is byte[] || val is string[]) ? val : val.ToString();
    }
    
    /// <summary> 
    ///   Returns the value of value name in registry key
    ///   or a default value if value name does not exists.
    /// </summary>
    /// <param name="Key">registry key</param>
    /// <param name="ValueName">required value name</param>
    /// <param name="defValue">a default value</param>
    public static object GetValue(string Key, string ValueName, object defValue)
    {
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key));
      if(reg == null)
      {
        throw new ApplicationException("Wrong registry key '" + Key + "'");
      }
      // A missing value gives defValue, but a missing key still throws.
      object val = reg.GetValue(ValueName, defValue);
      reg.Close();

      return val;
    }
    /// <summary> 
    ///   Sets the value of value name in registry key
    /// </summary>
    /// <param name="Key">registry key</param>
    /// <param name="ValueName">required value name</param>
    /// <param name="Value">value</param>
    public static void SetValue(string Key, string ValueName, object Value, bool CreateKey)
    {
      // The hive is opened twice here: regBase is kept for creating the sub key and the second
      // lookup is used for the write.
      RegistryKey regBase = ConvertStringToRegistryKey(baseKey(Key));
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key), true);
      if(reg == null)
      {
        if(CreateKey)
        {
          regBase.CreateSubKey(subKey(Key)).Close();
          regBase.Close();
          // After the sub key is created it is opened again with write access, because the write
          // needs a key opened as writable.
          reg = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key), true);
        }
      }
    
      // When the key is missing and CreateKey is false, reg is still null at this point.
      if(reg == null)
      {
        throw new ApplicationException("Wrong registry key '" + Key + "'");
      }
      reg.SetValue(ValueName, Value);
      reg.Close();
    }


    /// <summary> 
    ///   Sets the value of value name in registry key
    /// </summary>
    /// <param name="Key">registry key</param>
    /// <param name="ValueName">required value name</param>
    /// <param name="Value">value</param>
    public static void SetValue(string Key, string ValueName, object Value)
    {
      SetValue(Key, ValueName, Value, false);
    }

    public static void CreateKey(string Key)
    {
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key));
      reg.CreateSubKey(subKey(Key)).Close();
    }

    /// <summary>
    /// IsDeleteSubTree also removes child keys; without it the delete only works on a key that has
    /// no sub keys.
    /// </summary>
    public static void DeleteKey(string Key, bool IsDeleteSubTree)
    {
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key));
      if (IsDeleteSubTree)
      {
        reg.DeleteSubKeyTree(subKey(Key));
      }
      else
      {
        reg.DeleteSubKey(subKey(Key));
      }
      reg.Close();
    }

    public static bool KeyExists(string Key)
    {
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key), false);
 
      if(reg != null)
      {		
				reg.Close();
				return true;
      }
			return false;
    }

    public static void DeleteValue(string Key, string ValueName)
    {
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key), true);
      reg.DeleteValue(ValueName);
      reg.Close();
    }

    /// <summary>
    /// Sub keys are deleted first and the values after; the key itself is left in place, now empty.
    /// </summary>
    public static void ClearKey(string Key)
    {
      string[] asSubKeys = GetSubKeyNames(Key);
      foreach (string sSubKey in asSubKeys)
      {
        DeleteKey(Key  + @"\" + sSubKey, true);
      }

      // Delete Values:
      string[] asValueNames = GetValueNames(Key);
      foreach (string sValueName in asValueNames)
      {
        DeleteValue(Key, sValueName);
      }
    }

    public static string[] GetSubKeyNames(string Key)
    {
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key), false);
      string[] names = reg.GetSubKeyNames();
      reg.Close();

      return names;
    }

    public static string[] GetValueNames(string Key)
    {
      RegistryKey reg = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key), false);
      string[] names = reg.GetValueNames();
      reg.Close();

      return names;
    }

    /// <summary>
    /// The full key string is trimmed, and the backslash position is taken from the trimmed string.
    /// </summary>
    private static string baseKey(string Key)
    {
      return Key.Trim().Substring(0, Key.Trim().IndexOf("\\"));
    }

    private static string subKey(string Key)
    {
      string sBase = Key.Trim().Substring(0, Key.Trim().IndexOf("\\"));
      return Key.Trim().Substring((sBase.Length + 1));
    }

    /// <summary>
    /// Hive names are matched without regard to case; any other name throws.
    /// </summary>
    private static RegistryKey ConvertStringToRegistryKey(string BaseKey)
    {
      RegistryKey baseReg;
      switch(BaseKey.ToUpperInvariant())
      {
        case "HKEY_CLASSES_ROOT":
          baseReg = Registry.ClassesRoot;
          break;
        case "HKEY_CURRENT_CONFIG":
          baseReg = Registry.CurrentConfig;
          break;
        case "HKEY_CURRENT_USER":
          baseReg = Registry.CurrentUser;
          break;
        case "HKEY_LOCAL_MACHINE":
          baseReg = Registry.LocalMachine;
          break;
        case "HKEY_PERFORMANCE_DATA":
          baseReg = Registry.PerformanceData;
          break;
        case "HKEY_USERS":
          baseReg = Registry.Users;
          break;
        default:
          throw new ApplicationException("Wrong base registry key.");
      }

      return baseReg;
    }
  }
}
