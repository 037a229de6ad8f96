using Quest.Compare.General.SysInterfaces;


namespace Quest.Compare.General.Sys
{
  /// <summary>
  /// Sorted list of nested offset blocks keyed by their end offsets
  /// </summary>
  public class CNSOffsetBlocks : SortedListAdv, Quest.Compare.General.SysInterfaces.ICNSOffsetBlocks
  {
    /// <summary>
    /// Adds an offset block with the given end offset and name
    /// </summary>
    /// <param name="nEndOffset">End offset of the new offset block</param>
    /// <param name="sName">Name of the new offset block</param>
    /// <returns>An new offset block if all parameters correct, 
    /// otherwise null, if the block with same end offset is already exists</returns>
    public virtual ICNSOffsetBlock AddBlock(int nEndOffset, string sName)
    {
      return this.AddBlock(nEndOffset, sName, null);
    }

    public virtual ICNSOffsetBlock AddBlock(int nEndOffset, string sName
      , ICNSOffsetBlock ioffsetblockParent)
    {
      return this.AddBlock(nEndOffset, sName
        , ICNSOffsetBlock_States.None, ioffsetblockParent);
    }


    public virtual ICNSOffsetBlock AddBlock(int nEndOffset, string sName
      , ICNSOffsetBlock_States ioffsetblocks_States
      , ICNSOffsetBlock ioffsetblockParent)
    {
      return this.AddBlock(nEndOffset, sName, ioffsetblocks_States
        , ioffsetblockParent, string.Empty);
    }

    public virtual ICNSOffsetBlock AddBlock(int nEndOffset, string sName
      , ICNSOffsetBlock_States ioffsetblocks_States
      , ICNSOffsetBlock ioffsetblockParent, string sLabel)
    {
      // End offsets are unique: a second block with the same end is rejected and null is returned.
      if (this.ContainsKey(nEndOffset))
      {
        return null;
      }

      Add(nEndOffset, new CNSOffsetBlock(this, sName, ioffsetblocks_States, ioffsetblockParent, sLabel));
      return GetBlockOfOffset(nEndOffset);
    }

    public virtual ICNSOffsetBlock AddBlock(ICNSOffsetBlock ioffsetblock)
    {
      object oEndOffset = ioffsetblock.GetEndOffset();
      if (this.ContainsKey(oEndOffset))
      {
        return null;
      }

      Add(oEndOffset, ioffsetblock);
      return GetBlockOfOffset((int)oEndOffset);
    }
    
    /// <summary>
    /// Gets the reference to offset block by the end offset
    /// </summary>
    /// <param name="nEndOffset">The end offset of the nested block</param>
    /// <returns>If the block by the end offset is exists - a reference to it,
    /// otherwise - null</returns>
    public virtual ICNSOffsetBlock GetBlockOfOffset(int nEndOffset)
    {
      int nIndex = IndexOfKey(nEndOffset);
      if (nIndex < 0)
        return null;

      return (ICNSOffsetBlock)GetByIndex(nIndex);
    }

    /// <summary>
    /// Gets the starting offset of the referenced nested offset block object
    /// </summary>
    /// <returns>Starting offset of the offset block</returns>
    public virtual int GetStartOffsetOfValue(ICNSOffsetBlock ioffsetblock)
    {
      int n = IndexOfValue(ioffsetblock);
      if (n == 0)
        return 0;
      else if (n > 0)
        return ((int)GetKey(n - 1)) + 1;

      // -1 means the block is not in this list.
      return -1;
    }

    /// <summary>
    /// Gets the ending offset of the referenced nested offset block object
    /// </summary>
    /// <returns>Ending offset of the offset block</returns>
    public virtual int GetEndOffsetOfValue(ICNSOffsetBlock ioffsetblock)
    {
      // Throws a NullReferenceException when the block is not in the list, because the null key
      // cannot be unboxed to int.
      return ((int)this.KeyOfValue(ioffsetblock, 0));
    }

    /// <summary>
    /// Gets the reference to the previous offset block by its equal or inclosing child end offset
    /// </summary>
    /// <param name="nEndOffset">(In)Equal or inclosing (for previous object) object child end offset</param>
    /// <returns>Previous sibling offset block</returns>
    public virtual ICNSOffsetBlock GetPreviousBlock(int nEndOffset)
    {
      // This needs an exact end-offset key; a missing key or the first block gives null.
      int n = IndexOfKey(nEndOffset);
      if (n <= 0) return null;

      return (ICNSOffsetBlock)GetByIndex(n - 1);
    }
  }
}
