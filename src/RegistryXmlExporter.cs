/*
 * Writes a registry key and its whole subtree as XML: a registry root holding nested key elements,
 * each with its name, its values and then its subkeys. Values are read through a raw Win32 handle
 * so their type code and raw bytes can be written. Access errors on a subkey or a value are traced
 * and that part is skipped. Other failures are wrapped in RegHelperException by the public entry
 * points, which pass an existing RegHelperException through unchanged so it is not wrapped twice.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys
{
  public class RegistryXmlExporter
  {

    private static void Export(RegistryKey registryKey, XmlWriter xmlWriter)
    {
      // export the key
      xmlWriter.WriteStartElement("key");
      xmlWriter.WriteElementString("name", registryKey.Name);

      if (RegistryWrapper.TraceEnabled) 
      {
        RegistryWrapper.Trace("Exporting key " + registryKey.Name);
      }

      // export the values
      ExportValues(registryKey, xmlWriter);
      // recursively traverse all of the subkeys
      string[] subKeyNames = registryKey.GetSubKeyNames();
      // The walk is depth-first: each subkey element is written inside its parent's key element,
      // after the parent's values.
      for (int i = 0; i < subKeyNames.Length; i++) 
      {
        try
        {
          using (RegistryKey subKey = registryKey.OpenSubKey(subKeyNames[i]))
          {
            Export(subKey, xmlWriter);
          }
        }
        catch (System.Security.SecurityException e)
        {
          RegistryWrapper.Trace(e.ToString());
        }
      }
      xmlWriter.WriteEndElement();
    }


    private static void ExportValue(RegistryKey registryKey, string valueName,
      uint valueType, byte[] valueData, XmlWriter xmlWriter)
    {
      try
      {
        xmlWriter.WriteStartElement("value");
        xmlWriter.WriteElementString("name", valueName);
        // The type is written as lowercase hex with no prefix, so 11 becomes "b".
        xmlWriter.WriteElementString("type", string.Format("{0:x}", valueType));
        xmlWriter.WriteStartElement("data");
        // BinHex writes each byte as two hex digits, and an empty value gives an empty data
        // element.
        xmlWriter.WriteBinHex(valueData, 0, valueData.Length);
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
      }
      catch (Exception e )
      {
        RegistryWrapper.Trace(e.ToString());
        // The original exception is kept as the inner exception, and the message adds the key, the
        // value name and the type.
        throw new Exception(string.Format("Failed to export registry key {0}, value {1}, type {2} - {3}", 
          registryKey.Name, valueName, valueType, e.Message), e);
      }
    }

    private static void ExportValues(RegistryKey registryKey, XmlWriter xmlWriter)
    {
      // A key with no values opens no handle and writes nothing.
      if (registryKey.ValueCount == 0)
      {
        return;
      }

      // Zero marks the handle as not opened, so the finally block closes it only after a
      // successful OpenKey.
      uint keyHandle = 0;

      try
      {
        string name = registryKey.Name;
        uint baseKey = Win32.GetBaseKey(RegistryHelper.GetBaseKeyName(name));
        string subKeyName = RegistryHelper.GetSubKeyName(name);

        try
        {
          keyHandle = Win32.OpenKey(baseKey, subKeyName, Win32.KEY_QUERY_VALUE);
        }
        catch (System.Security.SecurityException e)
        {
          RegistryWrapper.Trace(e.ToString());
          // Without query access, none of this key's values are written, but the caller still goes
          // on to its subkeys.
          return;
        }

        string[] valueNames = registryKey.GetValueNames();

        for (int i = 0; i < valueNames.Length; i++)
        {
          if (RegistryWrapper.TraceEnabled) 
          {
            RegistryWrapper.Trace("Exporting value " + valueNames[i]);
          }

          try
          {
            uint valueType;
            byte[] valueData = Win32.GetValueData(keyHandle, valueNames[i], out valueType);

            ExportValue(registryKey, valueNames[i], valueType, valueData, xmlWriter);
          }
          catch (System.Security.SecurityException e)
          {
            RegistryWrapper.Trace(e.ToString());
          }
        }
      }
      finally
      {
        if (keyHandle != 0)
        {
          Win32.CloseKey(keyHandle);
        }
      }
    }

    public static string Export(RegistryKey registryKey)
    {
      if (RegistryWrapper.TraceEnabled) 
      {
        RegistryWrapper.Trace("Exporting key " + registryKey.Name + " to text writer");
      }

      try
      {
        StringWriter stringWriter = new StringWriter();
        // The XML is built in memory and returned as one string.
        Export(registryKey, stringWriter);
        return stringWriter.ToString();
      }
      catch (RegHelperException)
      {
        throw;
      }
      catch (Exception e)
      {
        RegistryWrapper.Trace(e.ToString());
        throw new RegHelperException(e.Message, e);
      }
    }
    
    public static void Export(RegistryKey registryKey, TextWriter textWriter)
    {
      if (RegistryWrapper.TraceEnabled) 
      {
        RegistryWrapper.Trace("Exporting key " + registryKey.Name + " to string");
      }

      try
      {
        XmlWriter xmlWriter = new XmlTextWriter(textWriter);
        xmlWriter.WriteStartElement("registry");
        Export(registryKey, xmlWriter);
        xmlWriter.WriteEndElement();
      }
      catch (RegHelperException)
      {
        throw;
      }
      catch (Exception e)
      {
        RegistryWrapper.Trace(e.ToString());
        throw new RegHelperException(e.Message, e);
      }
    }
    
    public static void ExportFile(RegistryKey registryKey, string fileName)
    {
      if (RegistryWrapper.TraceEnabled) 
      {
        RegistryWrapper.Trace("Exporting key " + registryKey.Name + " to file " + fileName);
      }

      try
      {
        // The file is overwritten rather than appended to, and it is written as UTF-16 through
        // UnicodeEncoding.
        using (StreamWriter streamWriter = new StreamWriter(fileName, false, new UnicodeEncoding()))
        {
          Export(registryKey, streamWriter);
        }
      }
      catch (RegHelperException)
      {
        throw;
      }
      catch (Exception e)
      {
        RegistryWrapper.Trace(e.ToString());
        throw new RegHelperException(e.Message, e);
      }
    }

  }
}
