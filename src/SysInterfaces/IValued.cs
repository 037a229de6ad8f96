namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Object that carries a value.
    /// </summary>
    public interface IValued<T>
    {
    }
}
