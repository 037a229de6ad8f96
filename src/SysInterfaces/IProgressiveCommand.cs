namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Command that reports its progress.
    /// </summary>
    public interface IProgressiveCommand : ISafeCommand
    {
    }
}
