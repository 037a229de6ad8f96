namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Marks the state of a command that is running.
    /// </summary>
    public interface IExecutionState : IProgressiveState
    {
    }
}
