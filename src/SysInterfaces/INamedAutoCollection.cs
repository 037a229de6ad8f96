namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Auto-ID collection whose items are found by name.
    /// </summary>
    public interface INamedAutoCollection
    {
    }
}
