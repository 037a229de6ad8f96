using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Base of objects that are locked through SyncRoot when they are synchronized.
	/// </summary>
	public class SynchronizedObj : ISynchronizedObj
	{
		private readonly bool m_bIsSynchronized;
		private readonly object m_oSyncRoot = new object();

		public SynchronizedObj( bool bIsSynchronized )
		{
			m_bIsSynchronized = bIsSynchronized;
		}

		public virtual bool IsSynchronized
		{
			get { return m_bIsSynchronized; }
		}

		public virtual object SyncRoot
		{
			get { return m_oSyncRoot; }
		}
	}
}
