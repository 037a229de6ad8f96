/*
 * Defines a cancel variant of EndState whose GetIntstanse hides the base factory and returns a new
 * synchronized CancelState.
 */
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
    public class CancelState : EndState
    {
        protected internal CancelState(bool bIsSynchronized):base(bIsSynchronized)
        {
        }

        public static new ILogicalState GetIntstanse()
        {
            return (new CancelState(true));
        }
    }

}
