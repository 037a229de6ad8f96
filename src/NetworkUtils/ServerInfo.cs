using System;
using Microsoft.Win32;
using Quest.Compare.General.Sys;
using System.Collections;
using System.Runtime.InteropServices;

namespace Quest.Compare.General.Sys.NetworkUtils
{
    /// <summary>
    /// Implements a class to find available servers on the network.  
    /// </summary>
    public class ServerInfo : IComparable
    {
        /// <summary>
        /// Flags for selecting servers to look for.
        /// </summary>
        [Flags]
        public enum ServerType
        {
            WORKSTATION        = 0x00000001,
            SERVER             = 0x00000002,
            SQLSERVER          = 0x00000004,
            DOMAIN_CTRL        = 0x00000008,
            DOMAIN_BAKCTRL     = 0x00000010,
            TIME_SOURCE        = 0x00000020,
            AFP                = 0x00000040,
            NOVELL             = 0x00000080,
            DOMAIN_MEMBER      = 0x00000100,
            PRINTQ_SERVER      = 0x00000200, 
            DIALIN_SERVER      = 0x00000400,
            XENIX_SERVER       = 0x00000800,
            NT                 = 0x00001000,
            WFW                = 0x00002000,
            SERVER_MFPN        = 0x00004000,
            SERVER_NT          = 0x00008000,
            POTENTIAL_BROWSER  = 0x00010000,
            BACKUP_BROWSER     = 0x00020000,
            MASTER_BROWSER     = 0x00040000,
            DOMAIN_MASTER      = 0x00080000,
            SERVER_OSF         = 0x00100000,
            SERVER_VMS         = 0x00200000,
            WINDOWS            = 0x00400000,
            DFS                = 0x00800000,
            CLUSTER_NT         = 0x01000000,
            TERMINALSERVER     = 0x02000000,
            CLUSTER_VS_NT      = 0x04000000,
            DCE                = 0x10000000,
            ALTERNATE_XPORT    = 0x20000000,
            LOCAL_LIST_ONLY    = 0x40000000,
            /// <summary>
            /// unchecked is needed because 0x80000000 does not fit in a signed int; ALL sets every
            /// bit, so it is -1.
            /// </summary>
            DOMAIN_ENUM        = unchecked((int) 0x80000000),
            ALL                = unchecked((int) 0xFFFFFFFF)
        }

        /// <summary>
        /// -1 lets NetServerEnum allocate as much buffer as the data needs.
        /// </summary>
        private const int MAX_PREFERRED_LENGTH = -1;
        /// <summary>
        /// ERROR_MORE_DATA still comes with a filled buffer, so the entries read are used as a
        /// partial list.
        /// </summary>
        private const int ERROR_MORE_DATA      = 234;
        /// <summary>
        /// Registry path under the current user where SQL Server groups are kept; every group name
        /// is read as a subkey here.
        /// </summary>
        private const string REGGROUP = "HKEY_CURRENT_USER\\Software\\Microsoft\\Microsoft SQL Server\\80\\Tools\\SQLEW\\Registered Servers X";
		
        private int    platform_id;
        private string name;
        private int    version_major;
        private int    version_minor;
        private ServerType type;
        private string comment;

        [DllImport("Netapi32.dll")]
        private static extern int NetServerEnum(IntPtr servername, int level,
            out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries,
            int servertype, IntPtr domain, int resume_handle);

        [DllImport("Netapi32.dll")]
        private static extern int NetServerGetInfo(IntPtr servername, int level, out IntPtr bufptr);

        [DllImport("Netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr bufptr);

        /// <summary>
        /// Finds all servers of any kindon the network.
        /// </summary>
        /// <returns>An array of all the servers found.</returns>
        public static ServerInfo[] FindServers()
        {
            return FindServers(ServerType.ALL, string.Empty);
        }

        /// <summary>
        /// Finds all servers of a type on the network.
        /// </summary>
        /// <param name="type">An integer using the <see cref="ServerType"/> flags to select the servers you want.</param>
        /// <returns>An array of all the servers found.</returns>
        /// <example>ServerInfo[] shares = ServerInfo.FindServers(ServerType.SERVER | ServerType.SQLSERVER);</example>
        public static ServerInfo[] FindServers(ServerType type)
        {
            return FindServers(type, string.Empty);
        }

        /// <summary>
        /// Finds all servers within a workgroup/domain over the network.
        /// </summary>
        /// <param name="type">An integer using the <see cref="ServerType"/> flags to select the servers you want.</param>
        /// <param name="domain">The name of the workgroup/domain to search</param>
        /// <returns>An array of all the servers found in the workgroup/domain.</returns>
        /// <example>ServerInfo[] shares = ServerInfo.FindServers(ServerType.SQLSERVER,"WORKGROUP");</example>
        public static ServerInfo[] FindServers(ServerType type, string domain)
        {
            try
            {
                ServerInfo[] servers;

                IntPtr buf = IntPtr.Zero;

                int entriesread;
                int totalentries;
                // Level 101 fills SERVER_INFO_101 records. An empty domain passes a null pointer,
                // while a null domain does not match string.Empty and goes to StringToBSTR.
                IntPtr pDomain = domain == string.Empty ? IntPtr.Zero : Marshal.StringToBSTR(domain);
                int ret = NetServerEnum(IntPtr.Zero, 101, out buf, MAX_PREFERRED_LENGTH, out entriesread,
                    out totalentries, (int) type, pDomain, 0);
                Marshal.FreeBSTR(pDomain);

                // Any other return code gives null rather than an empty array, so callers can tell
                // failure from "none found".
                if (ret == 0 || ret == ERROR_MORE_DATA)
                {
                    if (buf != IntPtr.Zero && entriesread > 0)
                    {
                        servers = new ServerInfo[entriesread];
                        int offset = 0;
                        for (int i = 0; i < entriesread; i++)
                        {
                            // The records lie one after another in the buffer, so each is read at
                            // offset i times the size of the structure.
                            SERVER_INFO_101 server = (SERVER_INFO_101)Marshal.PtrToStructure(
                                new IntPtr(buf.ToInt64() + offset), typeof(SERVER_INFO_101));
                            servers[i] = new ServerInfo(server);
                            offset += Marshal.SizeOf(typeof(SERVER_INFO_101));
                        }
                    }
                    else
                    {
                        servers = new ServerInfo[0];
                    }
                }
                else
                {
                    servers = null;
                }

                // The buffer is freed on every path through the call; the strings have already
                // been copied into managed objects.
                if (buf != IntPtr.Zero)
                {
                    NetApiBufferFree(buf);
                }

                if (servers != null)
                {
                    // Sorted by name with case ignored, using CompareTo.
                    Array.Sort(servers);
                }

                return servers;
            }
            catch
            {
                // Any exception, including a failure to load Netapi32.dll, gives null.
                return null;
            }
        }

		/// <summary>
		/// Find all SQL servers on the local network.
		/// </summary>
		/// <returns>An array of ServerInfo containing all the SQL servers found.</returns>
        public static ServerInfo[] FindSqlServers()
        {
            return FindSqlServers(true);
        }

        /// <summary>
        /// Find all SQL servers on the local network.
        /// </summary>
        /// <param name="findDescription">If true, search for the description also, if there is any SQL Server running.</param>
        /// <returns>An array of ServerInfo containing all the SQL servers found.</returns>
        public static ServerInfo[] FindSqlServers(bool findDescription)
        {
            try
            {
                // findDescription is not used. The catch repeats the same call, although
                // FindServers already catches its own exceptions and returns null.
                return FindServers(ServerType.SQLSERVER);
            }
            catch
            {
                return FindServers(ServerType.SQLSERVER);
            }
        }

        /// <summary>
        /// Get information a server on the network.
        /// </summary>
        /// <param name="server">The name of the server.</param>
        /// <returns>If successfull, a ServerInfo containing the server information; otherwise null.</returns>
        /// <example>ServerInfo info = ServerInfo.GetServerInfo("SQLSERVER1");</example>
        public static ServerInfo GetServerInfo(string server)
        {
            ServerInfo info = null;

            try
            {
                IntPtr buf = IntPtr.Zero;
                // An empty name passes a null pointer, which asks for the local computer's
                // information.
                IntPtr pServer = server == string.Empty ? IntPtr.Zero : Marshal.StringToBSTR(server);
                int ret = NetServerGetInfo(pServer, 101, out buf);
                Marshal.FreeBSTR(pServer);

                if (ret == 0 && buf != IntPtr.Zero)
                {
                    SERVER_INFO_101 inf = (SERVER_INFO_101) Marshal.PtrToStructure(buf, typeof(SERVER_INFO_101));
                    info = new ServerInfo(inf);
                }

                if (buf != IntPtr.Zero)
                {
                    NetApiBufferFree(buf);
                }
            }
            catch
            {
                info = null;
            }

            return info;
        }

        /// <summary>
        /// Gets the names of available SQL server groups from the if the registered servers utility.
        /// </summary>
        /// <returns>An array containing the names of the server groups.</returns>
        public static string[] GetRegisteredGroups()
        {
            try
            {
                // Any registry error gives an empty array, never null.
                return RegistryHelperA.GetSubKeyNames(REGGROUP);
            }
            catch
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Gets the names of the servers in all the registered SQL server groups
        /// The servers are sorted alphabetically.
        /// </summary>
        /// <returns>An array containing the names of the available registered SQL servers.</returns>
        public static string[] GetRegisteredServers()
        {
            try
             {
                ArrayList al = new ArrayList();
                string[] groups = ServerInfo.GetRegisteredGroups();

                // Gathers servers from every group and drops names that differ only in case; the
                // first spelling found is kept.
                foreach (string group in groups)
                {
                    string[] servers = ServerInfo.GetRegisteredServers(group);

                    foreach (string server in servers)
                    {
                        bool found = false;
                        foreach (string known in al)
                        {
                            if (known.ToLower() == server.ToLower())
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            al.Add(server);
                        }
                    }
                }
                // The default ArrayList sort is case-sensitive, unlike the duplicate check above.
                al.Sort();

                return (string[]) al.ToArray(typeof(string));
            }
            catch
            {
                return new string[0];
            }
        }
        

        /// <summary>
        /// Gets the name of the servers in the specified registered SQL server group.
        /// The names are sorted alphabetically.
        /// </summary>
        /// <param name="groupName">The name of the SQL server group.</param>
        /// <returns>An array of strings containing the names of the specified registered SQL servers.</returns>
        public static string[] GetRegisteredServers(string groupName) 
        {
            try
            {
                // Server names are read as the value names under the group key; the code does not
                // sort them.
                return RegistryHelperA.GetValueNames(REGGROUP + "\\" + groupName);
            }
            catch
            {
                return new string[0];
            }
        }

        public int PlatformId
        {
            get
            {
                return this.platform_id;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public int VersionMajor
        {
            get
            {
                return this.version_major;
            }
        }

        public int VersionMinor
        {
            get
            {
                return this.version_minor;
            }
        }

        public ServerType Type
        {
            get
            {
                return this.type;
            }
        }

        public string Comment
        {
            get
            {
                return this.comment;
            }
        }

        private ServerInfo(SERVER_INFO_101 info)
        {
            this.platform_id   = info.sv101_platform_id;
            this.name          = info.sv101_name;
            this.version_major = info.sv101_version_major;
            this.version_minor = info.sv101_version_minor;
            // The raw flag word is cast to the enum as it is, so bits without a name survive.
            this.type          = (ServerType) info.sv101_type;
            this.comment       = info.sv101_comment;
        }

        #region IComparable Interface
        public int CompareTo(object obj)
        {
            // Case-insensitive compare by name; obj must be a ServerInfo, otherwise the cast
            // throws.
            return String.Compare(this.Name, ((ServerInfo) obj).Name, true);
        }
        #endregion

        /// <summary>
        /// The field order and Unicode strings must match the native SERVER_INFO_101 layout,
        /// because the structure is read directly from the buffer NetServerEnum fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        private struct SERVER_INFO_101
        {
            public int    sv101_platform_id;
            public string sv101_name;
            public int    sv101_version_major;
            public int    sv101_version_minor;
            public int    sv101_type;
            public string sv101_comment;
        }
    }
}
