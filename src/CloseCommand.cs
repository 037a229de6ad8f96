using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Summary description for CloseCommand.
    /// </summary>
    public class CloseCommand : LogicalCommand
    {
        /// <summary>
        /// Performs no work and always reports success.
        /// </summary>
        public override ExecuteResult ExecuteCommand( ICommandQueue icmdqueue )
        {
            ExecuteResult er = ExecuteResult.CommandSuccessful;

            return er;
        }
    }
}
