/*
 * Event arguments carrying an arbitrary data object and a ThreadUtil.DelegateWrapper. Both start
 * as null and can be replaced at any time, including with null.
 */
using System;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys.ThreadUtils
{
	public class ThreadEventArgs : EventArgs
	{
		#region Поля
		
		private object                          m_Data;

		private ThreadUtil.DelegateWrapper m_WrapperDelegate;

		#endregion

		#region Свойства

		public object Data
		{
			get
			{
				return m_Data;
			}
			set
			{
				if( m_Data != value )
				{
                    m_Data = value;
				}

			}
		}

		public ThreadUtil.DelegateWrapper WrapperDelegate
		{
			get
			{
				return m_WrapperDelegate;
			}
			set
			{
				if( m_WrapperDelegate != value )
				{
					m_WrapperDelegate = value;
				}
			}
		}
		#endregion
	}
}
