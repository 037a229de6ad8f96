using System;

namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// State that holds the error and the cancel flag of a command.
    /// </summary>
    public interface ISafeState : ILogicalState
    {
        Exception GetException();

        Exception SetException(Exception value);

        bool GetCanceled();

        bool SetCanceled(bool bCanceled);
    }
}
