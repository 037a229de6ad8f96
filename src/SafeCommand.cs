/*
 * Runs a command so that exceptions from its body and from its stop notification are stored in the
 * command's state instead of propagating, when that state implements ISafeState. The stored
 * exception and the canceled flag carry over when the state is replaced. OnStop copies them into
 * the stop event arguments.
 */
using System;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for SafeCommand.
	/// </summary>
	public class SafeCommand : LogicalCommand, ISafeCommand
	{
		public SafeCommand()
		{
		}

		public SafeCommand( params object[] aoCmdData ): base( aoCmdData )
		{
		}

		/// <summary>
		/// If CommandExecution throws, er stays CommandUndefined, and OnExecutionStoped still runs.
		/// An exception from that step is kept only when none is stored yet, so the first error
		/// wins. When the state is not an ISafeState, exceptions are discarded.
		/// </summary>
		public override ExecuteResult ExecuteCommand( ICommandQueue icmdqueue )
		{
			ExecuteResult er = ExecuteResult.CommandUndefined;

			try
			{
				OnExecutionStarting();
				er = CommandExecution( icmdqueue );
			}
			catch( Exception e )
			{
				ISafeState issafestate = GetState() as ISafeState;
				if( issafestate != null )
				{
					issafestate.SetException( e ); 
				}		
			}
			
			try
			{
				OnExecutionStoped();
			}
			catch( Exception e )
			{
				ISafeState issafestate = GetState() as ISafeState;
				if( issafestate != null )
				{
					if( issafestate.GetException() == null )
					{
						issafestate.SetException( e ); 
					}
				}		
			}

			return er;
		}

		/// <summary>
		/// OnStateChanging still sees the old state in place. The exception and canceled flag move
		/// to the new state only when both the old and the new state are safe states.
		/// </summary>
		public override ILogicalState SetState( ILogicalState ilogicalstate )
		{
			if( IsSynchronized )
			{
				System.Threading.Monitor.Enter( SyncRoot );
			}

			try
			{
				OnStateChanging( ilogicalstate );

				ISafeState issafestate_old = m_ilogicalstate as ISafeState;
				ISafeState issafestate_new = ilogicalstate as ISafeState;

				if( issafestate_old != null && issafestate_new != null )
				{
					Exception e = issafestate_old.GetException();
					issafestate_new.SetException( e );

					bool bCanceled = issafestate_old.GetCanceled();
					issafestate_new.SetCanceled( bCanceled );
				}
				
				m_ilogicalstate = ilogicalstate;

				OnStateChanged();

				return m_ilogicalstate;
			}
			finally
			{
				if( IsSynchronized )
				{
					System.Threading.Monitor.Exit( SyncRoot );
				}
			}
		}

		public virtual Exception GetException()
		{
			if( IsSynchronized )
			{
				System.Threading.Monitor.Enter( SyncRoot );
			}

			try
			{
				Exception exc = null;

				ISafeState issafestate = GetState() as ISafeState;
				if( issafestate != null )
				{
					exc = issafestate.GetException();
				}

				return exc;
			}
			finally
			{
				if( IsSynchronized )
				{
					System.Threading.Monitor.Exit( SyncRoot );
				}
			}
		}

		protected override void OnStop( CommandStopEventHandler cmdstopeventhndler, CommandStopEventArgs cmdstopeventargs )
		{
			cmdstopeventargs.ErrorException = GetException();

			// The canceled flag is passed on only together with an error. Without an error,
			// CmdCanceled keeps whatever value it already had.
			if( cmdstopeventargs.ErrorException != null )
			{
				ISafeState issafestate = GetState() as ISafeState;
				if( issafestate != null )
				{
					cmdstopeventargs.CmdCanceled = issafestate.GetCanceled();
				}
			}

			base.OnStop( cmdstopeventhndler, cmdstopeventargs );
		}
	}
}
