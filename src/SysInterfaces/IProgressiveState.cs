namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// State that holds the progress of a command.
    /// </summary>
    public interface IProgressiveState : ISafeState
    {
        ICommandProgress GetProgress();

        ICommandProgress SetProgress(ICommandProgress value);
    }
}
