/*
 * Event data carrying one registry key name, set only by the internal constructor and read through
 * KeyName.
 */
using System;
using Microsoft.Win32;
using Quest.Compare.General.SysInterfaces;


namespace Quest.Compare.General.Sys
{
    public class RegistrySearchEventArgs : System.EventArgs
    {
        private string keyName;

        internal RegistrySearchEventArgs( string keyName )
        {
            this.keyName = keyName;
        }

        public string KeyName
        {
            get { return keyName; }
        }
    }
}
