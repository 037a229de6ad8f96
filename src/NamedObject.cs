/*
 * Holds a mutable name behind INamedObject. The name starts as an empty string, but the
 * constructor and the setter store null unchanged.
 */
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for NamedObject.
	/// </summary>
	public class NamedObject : INamedObject
	{
		private string m_sName = string.Empty;

		public NamedObject()
		{ 
		}

		public NamedObject( string sName ) : this()
		{
			m_sName = sName;
		}

		public string Name
		{
			get
			{
				return m_sName;
			}

			set
			{
				m_sName = value;
			}
		}
	}
}
