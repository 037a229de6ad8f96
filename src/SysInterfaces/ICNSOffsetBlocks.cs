namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Owner of offset blocks, which knows their offsets.
    /// </summary>
    public interface ICNSOffsetBlocks
    {
        int GetStartOffsetOfValue(ICNSOffsetBlock ioffsetblock);

        int GetEndOffsetOfValue(ICNSOffsetBlock ioffsetblock);
    }
}
