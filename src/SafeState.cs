/*
 * Extends the logical state with a stored exception and a canceled flag, both plain fields with no
 * locking of their own. Each setter returns the value it stored, so a call can be used inside an
 * assignment.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for SafeState.
	/// </summary>
	[ComVisible( false )]
	public class SafeState : LogicalState, ISafeState
	{
        protected Exception m_exc = null;
        protected bool m_bCanceled = false;
        
        protected internal SafeState( bool bIsSynchronized ) : base( bIsSynchronized )
        {
        }

		public static new ILogicalState GetIntstanse()
		{
			return new SafeState( true );
		}

		public virtual Exception GetException()
		{
			return m_exc;
		}

		public virtual Exception SetException( Exception value )
		{
			m_exc = value;
			return m_exc;
		}

		public virtual bool GetCanceled()
		{
			return m_bCanceled;
		}

		public virtual bool SetCanceled( bool bCanceled )
		{
			m_bCanceled = bCanceled;
			return m_bCanceled;
		}
    }
}
