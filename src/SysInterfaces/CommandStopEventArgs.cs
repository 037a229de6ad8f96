using System;

namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Arguments of the stop event of a command: its error and whether it was canceled.
    /// </summary>
    public class CommandStopEventArgs : EventArgs
    {
        private Exception m_excError;
        private bool m_bCmdCanceled;

        public Exception ErrorException
        {
            get { return m_excError; }
            set { m_excError = value; }
        }

        public bool CmdCanceled
        {
            get { return m_bCmdCanceled; }
            set { m_bCmdCanceled = value; }
        }
    }
}
