/*
 * Checks InstanceTypeSettings and the library's project settings class against application
 * configuration. In the test's own domain no such sections exist, so all three values are expected
 * to be empty. The test then writes a host program with a .config file holding the sections and
 * runs it in a new AppDomain. StoreSettings, run as that program's Main, publishes the three
 * values in the domain data slot "settings", and the test reads them back after ExecuteAssembly
 * returns. The domain is unloaded and the folder removed in a finally block.
 */
using System;
using System.IO;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 27: settings from the application configuration.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Declares both sections under applicationSettings and gives values only for
        /// InstanceTypeName and Test_Setting. InstanceTypeConfigurationSource is left out, so it is
        /// expected to be empty.
        /// </summary>
        private const string Config = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <sectionGroup name=""applicationSettings"" type=""System.Configuration.ApplicationSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""Quest.Compare.General.Sys.InstanceTypeSettings"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"" />
      <section name=""Quest.Compare.General.Sys.Properties.Settings"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"" />
    </sectionGroup>
  </configSections>
  <applicationSettings>
    <Quest.Compare.General.Sys.InstanceTypeSettings>
      <setting name=""InstanceTypeName"" serializeAs=""String""><value>Some.Type</value></setting>
    </Quest.Compare.General.Sys.InstanceTypeSettings>
    <Quest.Compare.General.Sys.Properties.Settings>
      <setting name=""Test_Setting"" serializeAs=""String""><value>configured</value></setting>
    </Quest.Compare.General.Sys.Properties.Settings>
  </applicationSettings>
</configuration>";

        /// <summary>
        /// Called as the Main of a program made by the test, so that its configuration file is the
        /// application configuration; hands the settings back through the domain's data.
        /// </summary>
        public static void StoreSettings()
        {
            InstanceTypeSettings instancetypesettings = new InstanceTypeSettings();
            // The array goes into the data of whichever domain runs this method, so the test reads
            // it from that same domain.
            AppDomain.CurrentDomain.SetData("settings", new[]
            {
                instancetypesettings.InstanceTypeName,
                instancetypesettings.InstanceTypeConfigurationSource,
                PropertiesSettingsTestSetting()
            });
        }

        private static string PropertiesSettingsTestSetting()
        {
            // Properties.Settings is found by its full name in the library's assembly. It is read
            // through its static Default instance, and each getter is invoked with no index
            // arguments.
            Type type = typeof(InstanceTypeSettings).Assembly.GetType("Quest.Compare.General.Sys.Properties.Settings");
            object oDefault = type.GetProperty("Default").GetValue(null, null);
            return (string)type.GetProperty("Test_Setting").GetValue(oDefault, null);
        }

        /// <summary>
        /// Writes a program whose Main calls StoreSettings, with the configuration beside it.
        /// </summary>
        private static string WriteSettingsHost(string sFolder)
        {
            string sExe = HostProgram.Write(sFolder, "SettingsHost", typeof(SettingsTests).GetMethod("StoreSettings"));
            // The configuration is named after the executable with .config appended.
            File.WriteAllText(sExe + ".config", Config);
            return sExe;
        }

        [Fact]
        public void DefaultsAreEmptyAndConfiguredValuesAreRead()
        {
            // Run directly in the test domain, where the configuration has none of these sections.
            StoreSettings();
            Assert.Equal(new[] { string.Empty, string.Empty, string.Empty }, AppDomain.CurrentDomain.GetData("settings"));

            // A GUID in "N" format, 32 hex digits without hyphens, keeps the folder unique across
            // runs.
            string sFolder = Path.Combine(Path.GetTempPath(), "QuestSysSettings" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            AppDomainSetup appdomainsetup = new AppDomainSetup();
            // The new domain probes the test assembly's folder, so the host's Main can load the
            // test and library assemblies.
            appdomainsetup.ApplicationBase = Path.GetDirectoryName(typeof(SettingsTests).Assembly.Location);
            AppDomain appdomain = AppDomain.CreateDomain("settings", null, appdomainsetup);
            try
            {
                // ExecuteAssembly returns only after Main ends, so the data slot is filled before
                // it is read.
                appdomain.ExecuteAssembly(WriteSettingsHost(sFolder));
                Assert.Equal(new[] { "Some.Type", string.Empty, "configured" }, appdomain.GetData("settings"));
            }
            finally
            {
                // The domain is unloaded before the folder holding the executable it ran is
                // deleted.
                AppDomain.Unload(appdomain);
                Directory.Delete(sFolder, true);
            }
        }
    }
}
