namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Advanced queue.
    /// </summary>
    public interface IQueueAdv
    {
    }
}
