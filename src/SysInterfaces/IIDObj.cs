namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Object with an integer ID.
    /// </summary>
    public interface IIDObj
    {
    }
}
