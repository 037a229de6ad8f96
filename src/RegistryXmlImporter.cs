using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for RegistryXmlImporter.
	/// </summary>
	public class RegistryXmlImporter
	{
		public RegistryXmlImporter()
		{
		}

		//---------------------------------------------------------
		// Root procedure for import
		// This procedure receives the xml document,
		// goes to each registry key node,
		// calls a procedure to process the node
		private static void Import(
			System.Xml.XmlNode xmlDocument)
		{

			// Get all keys from the document
			XmlNodeList xnl = xmlDocument.SelectNodes("//key");
					
			// Process all key nodes
			foreach (XmlElement nodeKey in xnl)
			{
				ImportKey(nodeKey);
			}
		}


		//---------------------------------------------------------
		// Import key
		private static void ImportKey(XmlNode xmlElement)
		{
			// Select name
			XmlNodeList xnl = xmlElement.SelectNodes("name");

			// Name was not found - TFS22188
			if(xnl.Count == 0)
			{
				// A key without a name stops the whole import; keys before it have already been
				// written.
				throw new RegHelperException("Missing name for key");
			}
			
			// Get name
			XmlElement xmlName = (XmlElement) xnl[0];
			// Only the first name child is used; any further ones are ignored.
			string keyName = xmlName.InnerText;

			if (RegistryWrapper.TraceEnabled)
				RegistryWrapper.Trace("Importing key " + keyName);

			// Create the key and open it
			RegistryKey registryKey = RegistryHelper.CreateKey(keyName);

			// Select values
			xnl = xmlElement.SelectNodes("value");

			// Process values as necessary
			if (xnl.Count > 0)
			{
				// The handle is opened only when the key has values, and with set-value access
				// only.
				uint hKey = Win32.OpenKey(
					Win32.GetBaseKey(RegistryHelper.GetBaseKeyName(registryKey.Name)),
					RegistryHelper.GetSubKeyName(registryKey.Name),
					Win32.KEY_SET_VALUE);

				// Import values
				try
				{
					foreach (XmlElement xmlValue in xnl)
					{
						ImportValue(hKey, keyName, xmlValue);
					}
				}
				finally
				{
					Win32.CloseKey(hKey);
				}
			}		
			registryKey.Close();
		}

		//---------------------------------------------------------
		// Import value from the node
		private static void ImportValue(
			uint hKey, 
			string keyName, 
			XmlNode xmlElement)
		{
			// Select name
			XmlNodeList xnl = xmlElement.SelectNodes("name");

			// Name was not found - TFS22188
			if(xnl.Count == 0)
			{
				throw new RegHelperException("Missing name for value");
			}

			// Get name node
			XmlElement xmlName = (XmlElement) xnl[0];
			
			// Get value name
			string sValueName = xmlName.InnerText;

			if (RegistryWrapper.TraceEnabled)
				RegistryWrapper.Trace("Importing key " + keyName + ", value " + sValueName);

			// Select type
			xnl = xmlElement.SelectNodes("type");

			// Type was not found - TFS22188
			if(xnl.Count == 0)
			{
				throw new RegHelperException("Missing type for value");
			}

			// Get type node
			XmlElement xmlType = (XmlElement) xnl[0];

			// Select data
			xnl = xmlElement.SelectNodes("data");

			// Data was not found - TFS22188
			if(xnl.Count == 0)
			{
				throw new RegHelperException("Missing data for value");
			}

			// Get data node
			XmlElement xmlData = (XmlElement) xnl[0];
			// The data element is re-parsed on its own so that ReadBinHex can decode its text as
			// bytes.
			XmlTextReader xtr = new XmlTextReader(new StringReader(xmlData.OuterXml));

			// Two hex digits give one byte, e.g. "0A1B" is 4 characters, giving 2 bytes; an odd
			// trailing digit is dropped.
			byte[] data = new byte[xmlData.InnerText.Length/2];

			// Moves the reader onto the data element so ReadBinHex reads its content.
			xtr.Read();
			xtr.ReadBinHex(data, 0, data.Length);
			// The type text is parsed as hexadecimal, so "4" and "04" both give 4; text that is
			// not hex throws here.
			Win32.SetValueData(hKey, sValueName, uint.Parse(xmlType.InnerText, NumberStyles.HexNumber), data);
		}

		#region Import

		
		//---------------------------------------------------------
		// Import text provided by the reader
		// This procedure invokes a "main" import procedure to
		// process the textReader
		public static void Import(TextReader textReader)
		{
			if (RegistryWrapper.TraceEnabled)
				RegistryWrapper.Trace("Importing text reader");

			try
			{
				//Create the XML document
				XmlDocument xmlDocument = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while loading.
				xmlDocument.XmlResolver = null;

				// Read all data from the textReader to the created XML document
				xmlDocument.Load(textReader);

				// Process the XML document
				Import(xmlDocument);
			}
			catch (RegHelperException)
			{
				// Passthrough RegHelperExceptions
				throw;
			}
			catch (Exception e)
			{
				// Every other failure is traced and rewrapped, so callers only ever see
				// RegHelperException.
				RegistryWrapper.Trace(e.ToString());
				throw new RegHelperException(e.Message, e);
			}
		}

		public static void Import(
			string text)
		{
			if (RegistryWrapper.TraceEnabled)
				RegistryWrapper.Trace("Importing string " + text);

			Import(new StringReader(text));
		}

		public static void ImportFile(
			string fileName)
		{
			if (RegistryWrapper.TraceEnabled)
				RegistryWrapper.Trace("Importing file " + fileName);

			// UTF-16 is the default encoding, and the true flag lets a byte order mark override
			// it.
			using (TextReader sr = new StreamReader(
				fileName,
				new UnicodeEncoding(),
				true))
			{
				Import(sr);
			}
		}

		#endregion
	}
}
