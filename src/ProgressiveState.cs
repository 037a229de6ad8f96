/*
 * Adds a progress object to the safe state. Each instance gets its own CommandProgress, created
 * with the same synchronization flag. SetProgress can swap it for another object and returns the
 * one now stored.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for ProgressiveState.
	/// </summary>
	[ComVisible( false )]
	public class ProgressiveState : SafeState, IProgressiveState
	{
		protected ICommandProgress m_icommandprogress;
        
		protected internal ProgressiveState( bool bIsSynchronized ) : base(bIsSynchronized)
		{
			m_icommandprogress = new CommandProgress( bIsSynchronized );
		}

		public static new ILogicalState GetIntstanse()
		{
			return new ProgressiveState( true );
		}

		public virtual ICommandProgress GetProgress()
		{
			return m_icommandprogress;
		}

		public virtual ICommandProgress SetProgress( ICommandProgress value )
		{
			m_icommandprogress = value;
			return m_icommandprogress;
		}
	}
}
