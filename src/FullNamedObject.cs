/*
 * Pairs NamedObject's short name with a settable full name; the one-argument constructor takes the
 * short name from the text after the last dot.
 */
using System;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{	
	public class FullNamedObject : NamedObject, IFullNamedObject
	{
		public FullNamedObject(String sName, String sFullName) : base(sName)
		{
			m_sFullName = sFullName;
		}

		// name will be calculated like last element of full name
		public FullNamedObject(String sFullName) : this(null, sFullName)
		{
			m_sFullName = sFullName;
			// "A.B.C" gives "C"; a name without a dot is kept whole.
			Name = sFullName.Substring(sFullName.LastIndexOf('.') + 1);
		}

		public FullNamedObject() : this(null, null)
		{
		}

		private String m_sFullName = String.Empty;

		#region IFullNamedObject Members

		public virtual String FullName
		{
			get { return m_sFullName; }
			set { m_sFullName = value; }
		}

		#endregion
	}
}
