namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Command whose errors are kept in its state.
    /// </summary>
    public interface ISafeCommand : ILogicalCommand
    {
        ILogicalState GetState();
    }
}
