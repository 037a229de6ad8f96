/*
 * Carries the state of a progressive command while it executes: its progress object, its argument
 * array and a flag. All three are plain read-write properties with no checks, so null is allowed
 * and the array is kept by reference as given.
 */
using System;

namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Arguments of the executing event of a progressive command.
    /// </summary>
    public class CommandExecutingEventArgs : EventArgs
    {
        private ICommandProgress m_icommandprogress;
        private bool m_bCallbackFlag;
        private object[] m_aoCommandArgs;

        public ICommandProgress Progress
        {
            get { return m_icommandprogress; }
            set { m_icommandprogress = value; }
        }

        public bool CallbackFlag
        {
            get { return m_bCallbackFlag; }
            set { m_bCallbackFlag = value; }
        }

        public object[] CommandArgs
        {
            get { return m_aoCommandArgs; }
            set { m_aoCommandArgs = value; }
        }
    }
}
