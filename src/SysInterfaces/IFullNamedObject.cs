namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Object with a name and a full name.
    /// </summary>
    public interface IFullNamedObject : INamedObject
    {
        string FullName { get; set; }
    }
}
