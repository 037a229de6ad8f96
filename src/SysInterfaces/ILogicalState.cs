namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// State of a logical command.
    /// </summary>
    public interface ILogicalState : ISynchronizedObj
    {
    }
}
