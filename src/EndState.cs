/*
 * Derives a state from ProgressiveState whose static GetIntstanse creates a new instance with
 * synchronization enabled; CancelState builds on it.
 */
using Quest.Compare.General.SysInterfaces;


namespace Quest.Compare.General.Sys
{
    public class EndState : ProgressiveState
    {
        protected internal EndState(bool bIsSynchronized):base(bIsSynchronized)
        {
        }

        public static ILogicalState GetIntstanse()
        {
            return (new EndState(true));
        }
    }
}
