using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Summary description for CloseCommand.
    /// </summary>
    public class CloseCommand : LogicalCommand
    {
        /// <summary>
        /// Performs no work and asks the queue to close.
        /// </summary>
        public override ExecuteResult ExecuteCommand( ICommandQueue icmdqueue )
        {
            return ExecuteResult.CloseCommandQueue;
        }
    }
}
