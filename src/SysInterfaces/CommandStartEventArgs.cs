using System;

namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Arguments of the start event of a command.
    /// </summary>
    public class CommandStartEventArgs : EventArgs
    {
        private ICommandProgress m_icommandprogress;

        public ICommandProgress Progress
        {
            get { return m_icommandprogress; }
            set { m_icommandprogress = value; }
        }
    }
}
