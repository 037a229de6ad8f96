using System.Collections;
using System.Threading;

using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
  /// <summary>
  /// Auto SortedList with index created by automatically incrementing integer 
  /// shared between all instances
  /// </summary>
  public class SortedListAuto : SortedListAdv, ISortedListAuto
  {
    #region Parameters
    /// <summary>
    /// Starts at -1 so the first ID handed out is 0. The counter is shared by every instance and
    /// subclass, so IDs are unique across all of them.
    /// </summary>
    protected static int nUniqueIDCount = -1;
    #endregion

    #region Ctor(s)
    public SortedListAuto()
		{
    }
    #endregion
    #region Methods
    /// <summary>
    /// Gets an integer type number from the nUniqueIDCount parameter incrementing it
    /// in a thread safe way. (used mutual Interlocked.Increment() for increment operation)
    /// </summary>
    /// <returns>New integer index</returns>
    protected static int GetUniqueID()
    {
      return Interlocked.Increment(ref nUniqueIDCount);
    }

    public virtual int Add(object value)
    {
      int nID = GetUniqueID();
      base.Add(nID, value);
      return nID;
    }

    /// <summary>
    /// The caller's key is ignored and an automatic ID is used in its place.
    /// </summary>
    public override void Add(object key, object value)
    {
      Add(value);
    }
    #endregion
  }
}
