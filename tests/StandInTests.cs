/*
 * Exercises server discovery, lookup of registered servers in the registry, the licence wrapper
 * and the theme calls. On this host exactly one server is expected: the local machine, as
 * workstation and server with platform 500. The registry part writes group keys under its own key
 * and removes that whole key in a finally block. The licence and theme calls are expected to
 * refuse or fail in fixed ways.
 */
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
        /// <summary>
        /// The key the test creates its groups under. It is deleted recursively afterwards, so each
        /// run starts from nothing.
        /// </summary>
        private const string REGGROUP = @"HKEY_CURRENT_USER\Software\Microsoft\Microsoft SQL Server\80\Tools\SQLEW\Registered Servers X";

        [Fact]
        public void FindServersAndRegisteredSqlServers()
        {
            ServerInfo[] aserverinfo = ServerInfo.FindServers();
            Assert.Single(aserverinfo);
            // Names are compared ignoring case.
            Assert.Equal(Environment.MachineName, aserverinfo[0].Name, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(ServerInfo.ServerType.WORKSTATION | ServerInfo.ServerType.SERVER, aserverinfo[0].Type);
            Assert.Equal(500, aserverinfo[0].PlatformId);
            Assert.Empty(ServerInfo.FindSqlServers());

            // An empty name and the upper-cased name both find the local server, so lookup is
            // case-insensitive and an empty name means this machine.
            Assert.Equal(aserverinfo[0].Name, ServerInfo.GetServerInfo(string.Empty).Name);
            Assert.Equal(aserverinfo[0].Name, ServerInfo.GetServerInfo(aserverinfo[0].Name.ToUpperInvariant()).Name);
            Assert.Null(ServerInfo.GetServerInfo("no-such-server"));

            try
            {
                // Group subkeys become group names and value names become server names.
                RegistryHelperA.SetValue(REGGROUP + @"\GroupB", "Zeta", "", true);
                RegistryHelperA.SetValue(REGGROUP + @"\GroupB", "alpha", "", true);
                RegistryHelperA.SetValue(REGGROUP + @"\GroupA", "ALPHA", "", true);
                // The groups are lowered and sorted before comparing, so their case and order do
                // not matter.
                Assert.Equal(new[] { "groupa", "groupb" }, ServerInfo.GetRegisteredGroups().Select(s => s.ToLowerInvariant()).OrderBy(s => s));
                // With no group given, servers of all groups are returned. Zeta, alpha and ALPHA
                // come back as two names, alpha and zeta in that order, so duplicates differing
                // only in case are merged and the list is sorted.
                string[] asServers = ServerInfo.GetRegisteredServers();
                Assert.Equal(2, asServers.Length);
                Assert.Equal(new[] { "alpha", "zeta" }, asServers.Select(s => s.ToLowerInvariant()));
                // An unknown group gives an empty array, not null.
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
            string sKey, sCustomer;
            // The licence call returns LICENSE_FAIL and leaves both out strings empty.
            Assert.Equal(LicenceReturnCode.LICENSE_FAIL, CPAWrapper.LicenseGetEnv(out sKey, out sCustomer, 1));
            Assert.Equal(string.Empty, sKey + sCustomer);

            // The wrapper's own checks come before the library is called.
            Assert.Throws<Exception>(() => CPAWrapper.LicenseGetMachInfo(new license_machine_info_element_t[6]));
            // A null buffer ends in a NullReferenceException rather than an argument exception.
            Assert.Throws<NullReferenceException>(() => CPAWrapper.HashBuffer(null));
        }

        [Fact]
        public void ThisHostHasNoVisualTheme()
        {
            Assert.False(Uxtheme.IsAppThemed());
            // A failure is a non-zero HRESULT, not a bool that reads as true.
            char[] achar = new char[260];
            // The same 260-character buffer serves all three outputs, since only the non-zero
            // return is checked.
            Assert.NotEqual(0, Uxtheme.GetCurrentThemeName(achar, achar.Length, achar, achar.Length, achar, achar.Length));
        }
    }
}
