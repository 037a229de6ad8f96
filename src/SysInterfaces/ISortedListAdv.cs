namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Sorted list that SortedListAdv.Search walks.
    /// </summary>
    public interface ISortedListAdv
    {
        int Count { get; }

        bool Contains(object key);

        int IndexOfKey(object key);

        object GetKey(int index);
    }
}
