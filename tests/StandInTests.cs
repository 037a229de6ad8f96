using System;
using System.Linq;
using Quest.Compare.General.Sys;
using Quest.Compare.General.Sys.LicenseCheck;
using Quest.Compare.General.Sys.NetworkUtils;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Jobs 24-26: servers, the licence check and the visual theme through the stand-ins.</summary>
    public class StandInTests
    {
        private const string REGGROUP = @"HKEY_CURRENT_USER\Software\Microsoft\Microsoft SQL Server\80\Tools\SQLEW\Registered Servers X";

        [Fact]
        public void FindServersAndRegisteredSqlServers()
        {
            ServerInfo[] aserverinfo = ServerInfo.FindServers();
            Assert.Single(aserverinfo);
            Assert.Equal(Environment.MachineName, aserverinfo[0].Name, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(ServerInfo.ServerType.WORKSTATION | ServerInfo.ServerType.SERVER, aserverinfo[0].Type);
            Assert.Equal(500, aserverinfo[0].PlatformId);
            Assert.Empty(ServerInfo.FindSqlServers());

            Assert.Equal(aserverinfo[0].Name, ServerInfo.GetServerInfo(string.Empty).Name);
            Assert.Equal(aserverinfo[0].Name, ServerInfo.GetServerInfo(aserverinfo[0].Name.ToUpperInvariant()).Name);
            Assert.Null(ServerInfo.GetServerInfo("no-such-server"));

            try
            {
                RegistryHelperA.SetValue(REGGROUP + @"\GroupB", "Zeta", "", true);
                RegistryHelperA.SetValue(REGGROUP + @"\GroupB", "alpha", "", true);
                RegistryHelperA.SetValue(REGGROUP + @"\GroupA", "ALPHA", "", true);
                Assert.Equal(new[] { "groupa", "groupb" }, ServerInfo.GetRegisteredGroups().Select(s => s.ToLowerInvariant()).OrderBy(s => s));
                string[] asServers = ServerInfo.GetRegisteredServers();
                Assert.Equal(2, asServers.Length);
                Assert.Equal(new[] { "alpha", "zeta" }, asServers.Select(s => s.ToLowerInvariant()));
                Assert.Empty(ServerInfo.GetRegisteredServers("NoGroup"));
            }
            finally
            {
                RegistryHelperA.DeleteKey(REGGROUP, true);
            }
        }

        [Fact]
        public void TheLicenceStandInAlwaysRefuses()
        {
            uint nVersion;
            int nD = 3;
            Assert.Equal(LicenceReturnCode.LICENSE_FAIL, CPAWrapper.LicenseCheck0("key", "customer", 1, out nVersion, ref nD));
            Assert.Equal(0u, nVersion);
            System.Text.StringBuilder sbMsg = new System.Text.StringBuilder("old", 64);
            Assert.Equal(LicenceReturnCode.LICENSE_FAIL, CPAWrapper.LicenseCheckAndErrorMsg4("key", "customer", 1, out nVersion, sbMsg, 64, ref nD));
            Assert.Equal(string.Empty, sbMsg.ToString());

            string sKey, sCustomer;
            Assert.Equal(LicenceReturnCode.LICENSE_FAIL, CPAWrapper.LicenseGetEnv(out sKey, out sCustomer, 1));
            Assert.Equal(string.Empty, sKey + sCustomer);
            int nValue;
            Assert.Equal(LicenceReturnCode.LICENSE_FAIL, CPAWrapper.GetOption("key", 1, out nValue));
            license_code_info_t codeinfo;
            Assert.Equal(LicenseTranslateResult.Failure, CPAWrapper.LicenseTranslateCode(LicenceReturnCode.LICENSE_FAIL, out codeinfo));
            Assert.Equal(LicenceReturnCode.LICENSE_FAIL, CPAWrapper.LicenseGetMachInfo(new license_machine_info_element_t[7]));
            Assert.Equal(string.Empty, CPAWrapper.HashBuffer("text"));

            // The wrapper's own checks come before the library is called.
            Assert.Throws<Exception>(() => CPAWrapper.LicenseGetMachInfo(new license_machine_info_element_t[6]));
            Assert.Throws<NullReferenceException>(() => CPAWrapper.HashBuffer(null));
        }

        [Fact]
        public void ThisHostHasNoVisualTheme()
        {
            Assert.False(Uxtheme.IsAppThemed());
            Assert.False(Uxtheme.IsThemeActive());
            Assert.Equal(IntPtr.Zero, Uxtheme.GetWindowTheme(IntPtr.Zero));
            char[] acTheme = new char[16], acColor = new char[16], acSize = new char[16];
            // The call answers with a failure code, which the bool declaration reads as true.
            Assert.True(Uxtheme.GetCurrentThemeName(acTheme, 16, acColor, 16, acSize, 16));
        }
    }
}
