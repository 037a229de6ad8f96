namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Object that tells whether it is synchronized.
    /// </summary>
    public interface ISynchronizedObj
    {
        bool IsSynchronized { get; }
    }
}
