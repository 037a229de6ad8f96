namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Object with a name.
    /// </summary>
    public interface INamedObject
    {
        string Name { get; }
    }
}
