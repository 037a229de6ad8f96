/*
 * Runs the registry helpers against a real HKEY_CURRENT_USER key, so the tests need a working
 * registry. RegistryHelperA works on key text with a hive prefix and returns values as text, while
 * RegistryHelper works on handles and raw value kinds and reports Win32 type codes. The .reg and
 * XML import and export are checked by reading the values back. Searches and watches run on
 * background threads and report through events, and the tests wait for these with timeouts. One
 * test runs a method in a separate mono process so that a fault on a background thread would end
 * that process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>
    /// Jobs 16-21: the registry by key text, raw value types, .reg and XML import/export, search
    /// and watch. Each test works under its own key below HKEY_CURRENT_USER\Software and deletes it.
    /// </summary>
    public class RegistryTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's key apart; Dispose deletes it with its subtree
        /// only if it still exists.
        /// </summary>
        private readonly string m_sKey = @"HKEY_CURRENT_USER\Software\QuestSysTest" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            if (RegistryHelperA.KeyExists(m_sKey))
                RegistryHelperA.DeleteKey(m_sKey, true);
        }

        [Fact]
        public void ReadAndWriteTheRegistryByKeyText()
        {
            // The last argument true lets the missing keys be created on the way, here both the
            // test key and Sub.
            RegistryHelperA.SetValue(m_sKey + @"\Sub", "Name", "text", true);
            RegistryHelperA.SetValue(m_sKey, "Count", 7, true);

            Assert.True(RegistryHelperA.KeyExists(m_sKey + @"\Sub"));
            Assert.Equal("text", RegistryHelperA.GetValue(m_sKey + @"\Sub", "Name"));
            // Leading spaces are trimmed before the hive name is cut off.
            Assert.True(RegistryHelperA.KeyExists("  " + m_sKey + @"\Sub"));
            // GetValue returns text, so the stored integer 7 reads back as "7".
            Assert.Equal("7", RegistryHelperA.GetValue(m_sKey, "Count"));
            // A third argument is the default returned for a missing value instead of an
            // exception.
            Assert.Equal("none", RegistryHelperA.GetValue(m_sKey, "Missing", "none"));
            // Names are lower-cased before comparing, since registry names ignore case.
            Assert.Equal(new[] { "sub" }, RegistryHelperA.GetSubKeyNames(m_sKey).Select(s => s.ToLowerInvariant()));
            Assert.Equal(new[] { "count" }, RegistryHelperA.GetValueNames(m_sKey).Select(s => s.ToLowerInvariant()));
            // A missing value name is a wrong value name; binary data comes back as its bytes.
            Assert.Throws<ApplicationException>(() => RegistryHelperA.GetValue(m_sKey, "Missing"));
            RegistryHelperA.SetValue(m_sKey + @"\Sub", "Bin", new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 1, 2 }, RegistryHelperA.GetValue(m_sKey + @"\Sub", "Bin"));

            RegistryHelperA.DeleteValue(m_sKey + @"\Sub", "Name");
            Assert.Equal("gone", RegistryHelperA.GetValue(m_sKey + @"\Sub", "Name", "gone"));
            // ClearKey removes every subkey and value but keeps the key itself.
            RegistryHelperA.ClearKey(m_sKey);
            Assert.True(RegistryHelperA.KeyExists(m_sKey));
            Assert.Empty(RegistryHelperA.GetSubKeyNames(m_sKey));
            Assert.Empty(RegistryHelperA.GetValueNames(m_sKey));

            // A missing key and an unknown hive both raise ApplicationException.
            Assert.Throws<ApplicationException>(() => RegistryHelperA.GetValue(m_sKey + @"\Nowhere", "x"));
            Assert.Throws<ApplicationException>(() => RegistryHelperA.GetValue(@"HKEY_NOWHERE\x", "x"));
        }

        [Fact]
        public void RawValueTypesRoundTripThroughTheHandles()
        {
            // CreateKey returns an open handle, which is closed at once.
            RegistryHelper.CreateKey(m_sKey).Close();
            RegistryHelper.SetValue(m_sKey, "s", RegistryValueKind.String, "hello");
            RegistryHelper.SetValue(m_sKey, "d", RegistryValueKind.DWord, 0x1234u);
            RegistryHelper.SetValue(m_sKey, "b", RegistryValueKind.Binary, new byte[] { 1, 2, 3 });
            RegistryHelper.SetValue(m_sKey, "m", RegistryValueKind.MultiString, new[] { "a", "bc" });

            int nType;
            // QueryValue returns the data in the type of its kind and passes the Win32 type code
            // out through nType; a DWord comes back as uint, so it compares with 0x1234u.
            Assert.Equal("hello", RegistryHelper.QueryValue(m_sKey, "s", out nType));
            Assert.Equal(Win32.REG_SZ, nType);
            Assert.Equal(0x1234u, RegistryHelper.QueryValue(m_sKey, "d", out nType));
            Assert.Equal(Win32.REG_DWORD, nType);
            Assert.Equal(new byte[] { 1, 2, 3 }, RegistryHelper.QueryValue(m_sKey, "b", out nType));
            Assert.Equal(Win32.REG_BINARY, nType);
            Assert.Equal(new[] { "a", "bc" }, RegistryHelper.QueryValue(m_sKey, "m", out nType));
            Assert.Equal(Win32.REG_MULTI_SZ, nType);

            // The handle-based helpers raise RegHelperException for a missing value and for a
            // missing key.
            Assert.Throws<RegHelperException>(() => RegistryHelper.QueryValue(m_sKey, "missing", out nType));
            Assert.Throws<RegHelperException>(() => RegistryHelper.QueryValue(m_sKey + @"\Nowhere", "s", out nType));
        }

        [Fact]
        public void KeysOpenByNameAndRenameWithTheirWholeSubtree()
        {
            using (RegistryKey registryKey = RegistryHelper.CreateKey(m_sKey + @"\Old\Child"))
                registryKey.SetValue("leaf", "1");
            RegistryHelper.SetValue(m_sKey + @"\Old", "top", RegistryValueKind.DWord, 5);

            Assert.Equal("HKEY_CURRENT_USER", RegistryHelper.GetBaseKeyName(m_sKey));
            // GetParentKeyName cuts off the last part of the path.
            Assert.Equal(m_sKey, RegistryHelper.GetParentKeyName(m_sKey + @"\Old"));
            using (RegistryKey registryKeyChild = RegistryHelper.OpenKey(m_sKey + @"\Old\Child"))
            using (RegistryKey registryKeyParent = RegistryHelper.OpenParentKey(registryKeyChild))
                Assert.Equal((m_sKey + @"\Old").ToLowerInvariant(), registryKeyParent.Name.ToLowerInvariant());
            // OpenKey gives null for a missing key, while OpenBaseKey rejects the short hive name
            // "HKCU".
            Assert.Null(RegistryHelper.OpenKey(m_sKey + @"\Nowhere"));
            Assert.Throws<RegHelperException>(() => RegistryHelper.OpenBaseKey("HKCU"));

            // The old key is opened writable; the new name is its full name with the last three
            // characters "Old" replaced by "new".
            using (RegistryKey registryKeyOld = RegistryHelper.OpenKey(m_sKey + @"\Old", true))
                RegistryHelper.RenameKey(registryKeyOld, registryKeyOld.Name.Substring(0, registryKeyOld.Name.Length - 3) + "new");

            // The rename moves the whole subtree with its values, so Child and its leaf value are
            // found under New, and the DWord top reads back as 5u.
            Assert.False(RegistryHelperA.KeyExists(m_sKey + @"\Old"));
            Assert.Equal("1", RegistryHelperA.GetValue(m_sKey + @"\New\Child", "leaf"));
            int nType;
            Assert.Equal(5u, RegistryHelper.QueryValue(m_sKey + @"\New", "top", out nType));
        }

        [Fact]
        public void RegTextImportsKeysAndEveryValueType()
        {
            string sKey = m_sKey;
            // The text covers each .reg form: escaped quotes, the default value @, a dword, hex
            // data continued on a second line after a trailing backslash, hex(2) expandable text,
            // hex(7) multi-string text and hex(b) quad word.
            string sText = "Windows Registry Editor Version 5.00\r\n\r\n"
                + "[" + sKey + "\\Imported]\r\n"
                + "\"Str\"=\"say \\\"hi\\\"\"\r\n"
                + "@=\"default\"\r\n"
                + "\"Dw\"=dword:0000001f\r\n"
                + "\"Bin\"=hex:01,ab,\\\r\n  ff\r\n"
                + "\"Exp\"=hex(2):25,00,50,00,25,00,00,00\r\n"
                + "\"Multi\"=hex(7):61,00,00,00,62,00,63,00,00,00,00,00\r\n"
                + "\"Qw\"=hex(b):01,00,00,00,00,00,00,00\r\n";
            RegistryImporter.Import(sText);

            string sImported = m_sKey + @"\Imported";
            int nType;
            Assert.Equal("say \"hi\"", RegistryHelper.QueryValue(sImported, "Str", out nType));
            Assert.Equal("default", RegistryHelper.QueryValue(sImported, "", out nType));
            // dword:0000001f is hexadecimal, so it reads back as 31.
            Assert.Equal(31u, RegistryHelper.QueryValue(sImported, "Dw", out nType));
            Assert.Equal(new byte[] { 1, 0xab, 0xff }, RegistryHelper.QueryValue(sImported, "Bin", out nType));
            Assert.Equal("%P%", RegistryHelper.QueryValue(sImported, "Exp", out nType));
            Assert.Equal(Win32.REG_EXPAND_SZ, nType);
            Assert.Equal(new[] { "a", "bc" }, RegistryHelper.QueryValue(sImported, "Multi", out nType));
            // The quad word comes back as its 8 raw bytes with type REG_QWORD.
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 }, RegistryHelper.QueryValue(sImported, "Qw", out nType));
            Assert.Equal(Win32.REG_QWORD, nType);

            string sFile = Path.GetTempFileName();
            // A copy of the text, renamed to FromFile, is written as UTF-16 and imported from the
            // file.
            File.WriteAllText(sFile, sText.Replace("Imported", "FromFile"), System.Text.Encoding.Unicode);
            RegistryImporter.ImportFile(sFile);
            File.Delete(sFile);
            Assert.Equal(31u, RegistryHelper.QueryValue(m_sKey + @"\FromFile", "Dw", out nType));

            // Refused: the REGEDIT4 header, a value line before any key line, and the hex(3) value
            // type.
            Assert.Throws<RegHelperException>(() => RegistryImporter.Import("REGEDIT4\r\n"));
            Assert.Throws<RegHelperException>(() => RegistryImporter.Import("Windows Registry Editor Version 5.00\r\n\"v\"=\"x\"\r\n"));
            Assert.Throws<RegHelperException>(() => RegistryImporter.Import("Windows Registry Editor Version 5.00\r\n[" + sKey + "]\r\n\"v\"=hex(3):00\r\n"));
        }

        [Fact]
        public void XmlExportAndImportRestoreADeletedSubtree()
        {
            RegistryHelper.CreateKey(m_sKey + @"\Tree\Leaf").Close();
            RegistryHelper.SetValue(m_sKey + @"\Tree", "s", RegistryValueKind.String, "v");
            RegistryHelper.SetValue(m_sKey + @"\Tree", "d", RegistryValueKind.DWord, 9);
            RegistryHelper.SetValue(m_sKey + @"\Tree\Leaf", "m", RegistryValueKind.MultiString, new[] { "x", "y" });
            RegistryHelper.SetValue(m_sKey + @"\Tree\Leaf", "b", RegistryValueKind.Binary, new byte[] { 7, 8 });

            string sXml, sFile = Path.GetTempFileName();
            using (RegistryKey registryKey = RegistryHelper.OpenKey(m_sKey + @"\Tree"))
            {
                sXml = RegistryXmlExporter.Export(registryKey);
                RegistryXmlExporter.ExportFile(registryKey, sFile);
            }
            // The export writes each value's type code and its data as hex bytes: the DWord 9
            // appears as type 4 with bytes 09000000, low byte first.
            Assert.Contains("<type>4</type><data>09000000</data>", sXml);

            RegistryHelperA.DeleteKey(m_sKey + @"\Tree", true);
            // The import recreates the deleted key and its Leaf child from the XML text alone.
            RegistryXmlImporter.Import(sXml);
            int nType;
            Assert.Equal("v", RegistryHelper.QueryValue(m_sKey + @"\Tree", "s", out nType));
            Assert.Equal(9u, RegistryHelper.QueryValue(m_sKey + @"\Tree", "d", out nType));
            Assert.Equal(new[] { "x", "y" }, RegistryHelper.QueryValue(m_sKey + @"\Tree\Leaf", "m", out nType));
            Assert.Equal(new byte[] { 7, 8 }, RegistryHelper.QueryValue(m_sKey + @"\Tree\Leaf", "b", out nType));

            RegistryHelperA.DeleteKey(m_sKey + @"\Tree", true);
            RegistryXmlImporter.ImportFile(sFile);
            File.Delete(sFile);
            Assert.Equal("v", RegistryHelper.QueryValue(m_sKey + @"\Tree", "s", out nType));

            // A value element without content is refused with RegHelperException.
            Assert.Throws<RegHelperException>(() => RegistryXmlImporter.Import("<registry><key><value/></key></registry>"));
        }

        [Fact]
        public void SearchReportsKeyValueNameAndDataHits()
        {
            RegistryHelperA.SetValue(m_sKey + @"\FindMe", "plain", "has needle inside", true);
            RegistryHelperA.SetValue(m_sKey + @"\Other", "needleName", 1, true);
            RegistryHelper.SetValue(m_sKey + @"\Other", "lines", RegistryValueKind.MultiString, new[] { "no", "needle" });

            // The pattern is a regular expression, here case-insensitive, tested against key
            // names, value names and data, including the entries of a MultiString value.
            RegistrySearcher registrysearcher = new RegistrySearcher(m_sKey, "(?i)needle|findme");
            List<string> lstHits = new List<string>();
            int nSearched = 0;
            // The handlers run off the test thread, so the list is locked and the counter is
            // incremented atomically.
            registrysearcher.Matched += (s, e) => { lock (lstHits) lstHits.Add(e.MatchType + ":" + (e.ValueName ?? "").ToLowerInvariant()); };
            registrysearcher.Searching += (s, e) => Interlocked.Increment(ref nSearched);
            Search(registrysearcher);

            lstHits.Sort(StringComparer.Ordinal);
            // FindMe matches as a key with no value name, plain and lines by their data, and
            // needleName by its name; the 1 stored under needleName has no match in its data.
            Assert.Equal(new[] { "DataMatch:lines", "DataMatch:plain", "KeyMatch:", "ValueMatch:needlename" }, lstHits);
            // Searching is raised once per key searched: the test key, FindMe and Other make 3.
            Assert.Equal(3, nSearched);
        }

        private static void Search(RegistrySearcher registrysearcher)
        {
            // The Completed handler is attached before EnableRaisingEvents starts the search, so a
            // fast search cannot finish unseen; the wait lasts up to 10 seconds, then the searcher
            // is switched off.
            ManualResetEvent eventCompleted = new ManualResetEvent(false);
            registrysearcher.Completed += (s, e) => eventCompleted.Set();
            registrysearcher.EnableRaisingEvents = true;
            Assert.True(eventCompleted.WaitOne(10000));
            registrysearcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Called as the Main of a program of its own, with the test's key as its argument: a search
        /// that its handler stops, a search that meets a deleted subkey and a watch of a missing key.
        /// </summary>
        public static void SearchAndWatchThroughTheirFaults(string[] asArgs)
        {
            // The key comes in on the command line and is deleted in finally, whatever the
            // searches do.
            string sKey = asArgs[0];
            RegistryHelperA.SetValue(sKey + @"\A", "needleName", "needle data", true);
            RegistryHelperA.CreateKey(sKey + @"\B");
            try
            {
                // The handler runs on the search thread and stops the search at the value-name hit.
                RegistrySearcher registrysearcher = new RegistrySearcher(sKey + @"\A", "(?i)needle");
                int nHits = 0;
                // Switching the searcher off in the handler stops the search, so only 1 hit is
                // counted although the value's name and its data both match.
                registrysearcher.Matched += (s, e) => { nHits++; registrysearcher.EnableRaisingEvents = false; };
                Search(registrysearcher);
                Assert.Equal(1, nHits);

                // Each subkey deletes the other when it is searched, so one is gone when its turn comes.
                registrysearcher = new RegistrySearcher(sKey, "x");
                int nSearched = 0;
                registrysearcher.Searching += (s, e) =>
                {
                    // The second Searching call comes for the first subkey, which then deletes its
                    // sibling; nSearched ending at 2 shows the deleted key is passed over without
                    // a fault.
                    if (++nSearched == 2)
                        RegistryHelperA.DeleteKey(sKey + (e.KeyName.EndsWith("a", StringComparison.OrdinalIgnoreCase) ? @"\B" : @"\A"), true);
                };
                Search(registrysearcher);
                Assert.Equal(2, nSearched);

                // Watching a missing key for 300 ms must not end the process.
                RegistryWatcher registrywatcher = new RegistryWatcher(sKey + @"\Nowhere");
                registrywatcher.EnableRaisingEvents = true;
                Thread.Sleep(300);
                registrywatcher.EnableRaisingEvents = false;
            }
            finally
            {
                RegistryHelperA.DeleteKey(sKey, true);
            }
        }

        [Fact]
        public void SearchAndWatchEndQuietlyOnTheirOwnFaults()
        {
            // In a process of its own, an exception that a background thread leaves unhandled ends
            // the process; the test host's policy would swallow it.
            string sExe = HostProgram.Write(Path.GetDirectoryName(typeof(RegistryTests).Assembly.Location),
                "RegistryHost" + Guid.NewGuid().ToString("N"), typeof(RegistryTests).GetMethod("SearchAndWatchThroughTheirFaults"));
            try
            {
                // Standard error is read to the end before waiting, which keeps a full pipe from
                // blocking the child; its text becomes the failure message when the exit code is
                // not 0.
                using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + sExe + "\" \"" + m_sKey + "\"") { UseShellExecute = false, RedirectStandardError = true }))
                {
                    string sError = process.StandardError.ReadToEnd();
                    Assert.True(process.WaitForExit(30000));
                    Assert.True(process.ExitCode == 0, sError);
                }
            }
            finally
            {
                // The written program is deleted whether or not the run passed.
                File.Delete(sExe);
            }
        }

        [Fact]
        public void WatcherRaisesRegistryChangedUntilItIsStopped()
        {
            RegistryHelperA.CreateKey(m_sKey);
            RegistryWatcher registrywatcher = new RegistryWatcher(m_sKey);
            AutoResetEvent eventChanged = new AutoResetEvent(false);
            registrywatcher.RegistryChanged += (s, e) => eventChanged.Set();
            registrywatcher.EnableRaisingEvents = true;
            // The pause gives the watch time to be armed before the first change.
            Thread.Sleep(300);

            RegistryHelperA.SetValue(m_sKey, "v", "1");
            Assert.True(eventChanged.WaitOne(5000));
            // The watch is armed again after each event; a change before that is not seen.
            Thread.Sleep(300);
            // A new subkey with a value counts as a change of the watched key, so the watch covers
            // its subtree.
            RegistryHelperA.SetValue(m_sKey + @"\Sub", "v", "2", true);
            Assert.True(eventChanged.WaitOne(5000));

            registrywatcher.EnableRaisingEvents = false;
            RegistryHelperA.SetValue(m_sKey, "v", "3");
            // After the watcher is switched off, a change raises nothing within 500 ms.
            Assert.False(eventChanged.WaitOne(500));
        }
    }
}
