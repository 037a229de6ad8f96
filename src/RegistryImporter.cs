/*
 * Reads text in the registry editor's version 5.00 export format and writes its keys and values
 * into the registry through RegistryHelper. Parse joins continued lines, checks the header, then
 * walks the lines in order: a bracketed line opens a key that stays current until the next one,
 * and each name=data line goes to CreateValue, which picks the value type from the data's prefix.
 * The public Import methods funnel into Parse and wrap any other exception as RegHelperException.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys
{	
	public class RegistryImporter
	{
		#region ####  methods

        // throw exception if format is not recognizable
        private static void CheckVersionString(string text)
        {
            // Only the first line is passed in, and the header may appear anywhere within it.
            Regex regex = new Regex("Windows Registry Editor Version 5.00");
            if (!regex.IsMatch(text))
            {
                throw new RegHelperException("The version string, \"Windows Registry Editor Version 5.00\", could not be found.");
            }
        }

        // name-value pairs
        private static void CreateValue(string keyName, string valueName, string valueData)
        {
			if( RegistryWrapper.TraceEnabled )
				RegistryWrapper.Trace("Importing key " + keyName + ", value " + valueName);

			Match m;

			// string value
			m = (new Regex("(?<=\\\").*(?=\\\")")).Match(valueData);
			// Quoted data is tried first; the greedy match spans from the first to the last quote,
			// so escaped quotes inside stay in and are unescaped afterwards.
			if (m.Success)
			{
				RegistryHelper.SetValue(keyName, valueName, RegistryValueKind.String, RemoveEscapeCharacters(m.Value));
				return;
			}

			// dword value
			m = (new Regex("(?<=dword:).*")).Match(valueData);
			if (m.Success)
			{				
				// The digits after dword: are read as hex, so dword:0000001f stores 31.
				RegistryHelper.SetValue(keyName, valueName, RegistryValueKind.DWord, UInt32.Parse(m.Value, NumberStyles.HexNumber));
				return;
			}

			// binary value
			m = (new Regex("(?<=hex:).*")).Match(valueData);
			// hex: data is a comma-separated byte list, for example 01,ff giving the bytes 0x01
			// and 0xFF.
			if (m.Success)
			{
				RegistryHelper.SetValue(keyName, valueName, RegistryValueKind.Binary, ToByteArray(m.Value));
				return;
			}

			// other value types
			m = (new Regex("(?<=hex\\()[0-9a-bA-F]+(?=\\):)")).Match(valueData);
			if(m.Success)
			{
				// The number inside hex(...) is the registry type code, read as hex; the data
				// after the colon is converted per type below.
				UInt32 valueType = UInt32.Parse(m.Value, NumberStyles.HexNumber);
				m = (new Regex("(?<=hex\\([0-9a-bA-F]+\\):).*")).Match(valueData);
				if(m.Success)
				{
					switch (valueType)
					{
						case Win32.REG_NONE:
						case Win32.REG_RESOURCE_LIST:
						case Win32.REG_FULL_RESOURCE_DESCRIPTOR:
						case Win32.REG_RESOURCE_REQUIREMENTS_LIST:
						case Win32.REG_QWORD:
                            // These types keep their raw bytes, with the code cast straight to
                            // RegistryValueKind.
                            RegistryHelper.SetValue(keyName, valueName, (RegistryValueKind)valueType, ToByteArray(m.Value));
							break;
						case Win32.REG_EXPAND_SZ:
							// The bytes hold UTF-16 text, so they are decoded with
							// Encoding.Unicode before writing.
							RegistryHelper.SetValue(keyName, valueName, RegistryValueKind.ExpandString, System.Text.Encoding.Unicode.GetString(ToByteArray(m.Value)));
							break;
						case Win32.REG_DWORD_BIG_ENDIAN:
						{
							byte[] data = ToByteArray(m.Value);
							if (data.Length != sizeof(UInt32))
                                throw new RegHelperException(String.Format("The registry key {0}, value {1}, value type {2}, data {3} data length is invalid", keyName, valueName, valueType, valueData));
							// Bytes 12,34,56,78 give 0x12345678.
							UInt32 dword = ((UInt32) data[0] << 24) + ((UInt32) data[1] << 16) + ((UInt32) data[2] << 8) + data[3];
                            RegistryHelper.SetValue(keyName, valueName, (RegistryValueKind)valueType, dword);
							break;
						}
						case Win32.REG_LINK:
							RegistryHelper.SetValue(keyName, valueName, (RegistryValueKind)valueType, System.Text.Encoding.Unicode.GetString(ToByteArray(m.Value)));
							break;
						case Win32.REG_MULTI_SZ:
							// The bytes are UTF-16 text whose parts end in NUL characters;
							// ToStringArray splits them.
							RegistryHelper.SetValue(keyName, valueName, RegistryValueKind.MultiString, ToStringArray(System.Text.Encoding.Unicode.GetChars(ToByteArray(m.Value))));
							break;
						default:
                            throw new RegHelperException(String.Format("The registry key {0}, value {1}, value type {2}, data {3} data type is unknown", keyName, valueName, valueType, valueData));
					}
				}
			}

			// m holds the last attempted match, so a failed hex(...) type or data match throws
			// here, while a handled type leaves it successful.
			if(!m.Success)
				throw new RegHelperException(String.Format("The registry key {0}, value {1}, data {2} format is unknown", keyName, valueName, valueData));
		}

        // parse text and import into registry
        private static void Parse(string inputText)
        {
            // replace line continuation marks with nothing
            Regex regex = new Regex(@"\\\s*[\r\n]+", RegexOptions.Multiline);
            // A backslash followed by whitespace and line breaks marks a continued hex list;
            // removing it joins the pieces into one line.
            string text = regex.Replace(inputText, "");

            // Regex.Split on an empty input still yields one element, so lines[0] exists for the
            // header check.
            string[] lines = new Regex("\n").Split(text);

            CheckVersionString(lines[0]);

            Regex regexKey = new Regex(@"(?<=^\[).*(?=\])");
            // The name ends at the first quote and '=' that no backslash escapes.
            Regex regexStringValue = new Regex("(?<=^\\\")(\\\\.|[^\\\"\\\\])*(?=\\\"=)");
            // Zero-width match right after a leading @=, so valueName is empty for a default
            // value.
            Regex regexDefaultValueIdentifier = new Regex("(?<=^@=)");
            // The data is the rest of the line after the quoted name and its =, or after @=.
            Regex regexValueData = new Regex("(?<=\\\".*\\\"=).*|(?<=@=).*");
            RegistryKey currentKey = null;
            try
            {
                for (int i = 1; i < lines.Length; i++)
                {
                    Match m = regexKey.Match(lines[i]);
                    if (m.Success) // It's a key definition
                    {
                        // Each new key closes the previous handle; the finally block closes the
                        // last one, even when parsing throws.
                        if (currentKey != null)
                            currentKey.Close();

                        String keyName = m.Value;

						if (RegistryWrapper.TraceEnabled)
							RegistryWrapper.Trace("Importing key " + keyName);

                        currentKey = RegistryHelper.CreateKey(keyName);
                        continue;
                    }

                    // Determine if there is a value name
                    m = regexStringValue.Match(lines[i]);
                    if(!m.Success) // use default value identifier if not in quoted string val
                        m = regexDefaultValueIdentifier.Match(lines[i]);
                    // Lines that are neither a key nor a name=data pair, such as blank lines, are
                    // skipped.
                    if(m.Success)
                    {
                        String valueName = m.Value;

                        // match value data for supported data types
                        m = regexValueData.Match(lines[i]);
                        if(!m.Success)
                        {
                            throw new RegHelperException("The registry value syntax is invalid - " + lines[i]);
                        }

                        // A value line before any key line has nowhere to go and fails.
                        if (currentKey == null)
                        {
                            throw new RegHelperException("No registry key entry exists for value - " + lines[i]);
                        }

                        valueName = RemoveEscapeCharacters(valueName);
                        // The open key's Name is passed rather than the bracketed text.
                        CreateValue(currentKey.Name, valueName, m.Value);
                    }
                }
            }
            finally
            {
                if(currentKey != null)
                    currentKey.Close();
            }
        }

		// remove escape characters
		private static String RemoveEscapeCharacters(String text)
		{
			// Turns each doubled backslash into one, then each backslash-quote into a bare quote.
			return text.Replace(@"\\", @"\").Replace("\\\"", "\"");
		}

        private static byte[] ToByteArray(String hexText)
        {
            // Only two-digit hex pairs are taken; commas and spaces between them are skipped.
            Regex hexRegex = new Regex("[0-9a-fA-F]{2}");
            ArrayList byteList = new ArrayList();
            for (Match m = hexRegex.Match(hexText); m.Success; m = m.NextMatch())
                byteList.Add(byte.Parse(m.Value, NumberStyles.HexNumber));
            return (byte[])byteList.ToArray(typeof(byte));
        }

        private static String[] ToStringArray(char[] chars)
        {
            int start = 0;
            ArrayList stringList = new ArrayList();
            for (int i = 0; i < chars.Length; i++)
            {
                // Text is added only when a NUL ends it, so characters after the last NUL are
                // dropped.
                if (chars[i] == '\0' && start != i)
                {
                    stringList.Add(new String(chars, start, i - start));
                    start = i + 1;
                }
            }
            return (string[])stringList.ToArray(typeof(String));
        }

		#endregion

		#region ####  public methods
        public static void Import(TextReader textReader)
        {
			if( RegistryWrapper.TraceEnabled )
				RegistryWrapper.Trace("Importing text reader");

			try
			{
				Import(textReader.ReadToEnd());
			}
			catch (RegHelperException)
			{				
				// Exceptions already of the import's own type pass through unchanged; any other is
				// traced regardless of TraceEnabled and wrapped with its message.
				throw;
			}
			catch (Exception ex)
			{
				RegistryWrapper.Trace(ex.ToString());
				throw new RegHelperException(ex.Message, ex);
			}
        }

        public static void Import(String text)
        {
			if( RegistryWrapper.TraceEnabled )
				RegistryWrapper.Trace("Importing string " + text);

			try
			{
				Parse(text);
			}
			catch(RegHelperException)
			{				
				throw;
			}
			catch (Exception ex)
			{
				RegistryWrapper.Trace(ex.ToString());
				throw new RegHelperException(ex.Message,ex);
			}
		}

        public static void ImportFile(String fileName)
		{
			if( RegistryWrapper.TraceEnabled )
				RegistryWrapper.Trace("Importing file " + fileName);

			try
			{
				// Decodes as UTF-16 little-endian unless a byte order mark names another encoding.
				using( StreamReader streamReader = new StreamReader(fileName, new System.Text.UnicodeEncoding(), true) )
					Import(streamReader.ReadToEnd());
			}
			catch (RegHelperException)
			{				
				throw;
			}
			catch (Exception ex)
			{
				RegistryWrapper.Trace(ex.ToString());
				throw new RegHelperException(ex.Message,ex);
			}
		}
		#endregion
	}
}
