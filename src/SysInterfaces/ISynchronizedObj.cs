namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Object that can be locked through SyncRoot when IsSynchronized is true.
    /// </summary>
    public interface ISynchronizedObj
    {
        bool IsSynchronized { get; }

        object SyncRoot { get; }
    }
}
