/*
 * A ProgressiveState that also implements IExecutionState; because the constructor is protected
 * internal, GetIntstanse is how code outside the assembly gets a synchronized instance.
 */
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
    public class ExecutionState : ProgressiveState, IExecutionState
    {
        protected internal ExecutionState(bool bIsSynchronized):base (bIsSynchronized)
        {
        }

        public static ILogicalState GetIntstanse()
        {
            return (new ExecutionState(true));
        }

    }
}
