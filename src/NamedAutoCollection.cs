using System;
using System.Collections;

using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
  /// <summary>
  /// class NamedAutoCollection implements the nametable for search
  /// a pointer by name in the ItemsAutoCollection as well
  /// </summary>
  public class NamedAutoCollection : ItemsAutoCollection, INamedAutoCollection
  {
    #region Parameters
    public class Element : ItemsAutoCollection.Element, IFullNamedObject
    {
      private string m_sName = string.Empty;
      public virtual string Name
      {
        get { return m_sName; }
        set { m_sName = value; }
      }

      private string m_sFullName = string.Empty;
      public virtual string FullName
      {
        get { return m_sFullName; }
        set { m_sFullName = value; }
      }
    }

    /// <summary>
    /// Name table kept next to the list, keyed by name; its values are used as list keys by
    /// GetByName.
    /// </summary>
    protected Hashtable m_hashtableNames = null;
    #endregion

    #region Ctor(s)
    public NamedAutoCollection()
		{
      m_hashtableNames = new Hashtable();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Name and FullName are set before Add, so they are already in place when OnCreated runs.
    /// </summary>
    public static int CreateItem(Type type, string sName, string sFullName
      , ItemsAutoCollection itemsautocol)
    {          
      //Get the constructor that takes no parameters.
      System.Reflection.ConstructorInfo constructorInfo = type.GetConstructor(Type.EmptyTypes);
    
      if (constructorInfo == null)
        throw new ArgumentException("Type does not have a default constructor", "type");

      Element elem = constructorInfo.Invoke(null) as Element;
      if(elem == null)
        throw new ArgumentException("Parameter has to be Element or one derived from", "oValue");
      
      elem.Name = sName;
      elem.FullName = sFullName;

      int nID = itemsautocol.Add(elem);
      ((Element)itemsautocol[nID]).OnCreated();
      return nID;
    }

    public int CreateItem(Type type, string sName, string sFullName)
    {
      return CreateItem(type, sName, sFullName, this);
    }

    /// <summary>
    /// Override of the Add method to support name table facility
    /// </summary>
    /// <param name="oValue">Object to be added</param>
    /// <returns>Integer type auto increment id</returns>
    public override int Add(object oValue)
    {
      Element elem = oValue as Element;
      if(elem == null)
        throw new ArgumentException("Parameter has to be Element or one derived from", "oValue");
      
      int nID = elem.SetID(base.Add(elem));
      m_hashtableNames[elem.Name] = nID;
      return nID;
    }

    /// <summary>
    /// The name table is cleared together with the list so that the two stay in step.
    /// </summary>
    public override void Clear()
    {
      m_hashtableNames.Clear();
      base.Clear();
    }

    /// <summary>
    /// The name entry is removed by Name, the key that GetByName and ContainsName look up.
    /// </summary>
    public override void Remove(object key)
    {
      IFullNamedObject elem = (IFullNamedObject)this[key];
      m_hashtableNames.Remove(elem.Name);
      base.Remove(key);
    }

    public override void RemoveAt(int index)
    {
      IFullNamedObject elem = (IFullNamedObject)GetByIndex(index);
      m_hashtableNames.Remove(elem.Name);
      base.RemoveAt(index);
    }

    /// <summary>
    /// Method returns an object from the ItemsAutoCollection table by its name
    /// </summary>
    /// <param name="sName">Name of the required object</param>
    /// <returns>Reference to the required IID object</returns>
    public virtual IIDObj GetByName(string sName)
    {
      // An unknown name throws, because the null lookup result cannot be cast to int.
      int nIndex = (int)m_hashtableNames[sName];
      return (IIDObj)this[nIndex];
    }

    /// <summary>
    /// Method returns boolean value 'true' if the NamedAutoCollection
    /// contains an item with given key otherwise returns 'false'
    /// </summary>
    /// <param name="sName">Name of the required object</param>
    /// <returns>'true' if an item with the given name exists</returns>
    public virtual bool ContainsName(string sName)
    {
      return m_hashtableNames.ContainsKey(sName);
    }
    #endregion
  }
}
