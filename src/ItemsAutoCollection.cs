/*
 * Keeps Element objects in a sorted list keyed by IDs from a counter shared by all SortedListAuto
 * instances, and stores each new ID on its element. CreateItem builds an item with its
 * parameterless constructor, adds it, and calls OnCreated only after the ID is set.
 */
using System;

using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Class to store object derived from Element in a SortedList
	/// with automaticaliy incremented index
	/// </summary>
	public class ItemsAutoCollection : SortedListAuto
	{
    #region Parameters
    public class Element : IIDObj
    {
      /// <summary>
      /// -1 marks an element not yet added; Add replaces it with the assigned ID.
      /// </summary>
      private int m_nID = -1;
      
      public Element()
      { }

      public virtual int GetID()
      {
        return m_nID;
      }

      public virtual int SetID(int value)
      {
        m_nID = value;
        return m_nID;
      }

      public virtual void OnCreated()
      {
      }
    }
    #endregion

    #region Ctor(s)
    public ItemsAutoCollection()
		{
    }
    #endregion
  
    #region Methods
    public static int CreateItem(Type type, ItemsAutoCollection itemsautocol)
    {          
      //Get the constructor that takes no parameters.
      System.Reflection.ConstructorInfo constructorInfo
          = type.GetConstructor(Type.EmptyTypes);
    
      if (constructorInfo == null)
        throw new ArgumentException("Type does not have a default constructor", "type");

      // A type that is not an Element is still constructed before Add rejects it with an
      // ArgumentException.
      int nID = itemsautocol.Add(constructorInfo.Invoke(null));
      ((Element)itemsautocol[nID]).OnCreated();
      return nID;
    }


    public virtual int CreateItem(Type type)
    {
      return ItemsAutoCollection.CreateItem(type, this);
    }
    

    public override int Add(object oValue)
    {
      Element oElemValue = oValue as Element;
      if (oElemValue == null)
        throw new ArgumentException("Parameter has to be Element or one derived from", "oValue");

      return oElemValue.SetID(base.Add(oElemValue));
    }

    /// <summary>
    /// Hiding only affects calls through an ItemsAutoCollection reference; through a base reference
    /// the inherited Add(key, value) forwards to Add(object) and ignores the key.
    /// </summary>
    public new void Add(object key, object oValue)
    {
      throw new NotImplementedException("Do not use this method instead use CreateItem() or Add().");
    }
    #endregion
  }
}
