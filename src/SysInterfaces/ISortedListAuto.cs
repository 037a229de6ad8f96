namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Sorted list that gives each added value an automatic ID.
    /// </summary>
    public interface ISortedListAuto : ISortedListAdv
    {
    }
}
