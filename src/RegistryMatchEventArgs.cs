using System;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys
{
  /// <summary>A class for catching match registry events</summary>
  public class RegistryMatchEventArgs : EventArgs
  {
    private string keyName;
    private MatchType matchType;
    private object valueData = null;
    private string valueName;

    /// <summary>The registry key name</summary>
    public string KeyName { get { return keyName; } }

    /// <summary>The type of match</summary>
    public MatchType MatchType { get { return matchType; } }

    /// <summary>The value data</summary>
    public object ValueData { get { return valueData; } }

    /// <summary>The value name</summary>
    public string ValueName { get { return valueName; } }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="keyName">The registry key name</param>
    internal RegistryMatchEventArgs(string keyName)
    {
      this.keyName = keyName;
      this.matchType = MatchType.KeyMatch;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="keyName">The registry key name</param>
    /// <param name="valueName">The registry value name</param>
    internal RegistryMatchEventArgs(string keyName, string valueName)
    {
      this.keyName = keyName;
      this.valueName = valueName;
      matchType = MatchType.ValueMatch;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="keyName">The registry key name</param>
    /// <param name="valueName">The registry value name</param>
    /// <param name="valueData">The registry value data</param>
    internal RegistryMatchEventArgs(string keyName, string valueName, object valueData)
    {
      this.keyName = keyName;
      this.valueName = valueName;
      this.valueData = valueData;
      matchType = valueData != null ? MatchType.DataMatch : valueName != null ? MatchType.ValueMatch : MatchType.KeyMatch;
    }
  }
}
