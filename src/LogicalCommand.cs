using System;
using System.Threading;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Base of every command. A new command waits (WaitState); StartCommand moves it to
	/// ExecutionState and StopCommand to SuccessState, ErrorState or CancelState, raising the Start
	/// and Stop events.
	/// </summary>
	public class LogicalCommand : SynchronizedObj, ILogicalCommand
	{
		protected ILogicalState m_ilogicalstate;

		private object[] m_aoCmdData;

		private CommandStartEventHandler m_cmdstarteventhndler;
		private CommandStopEventHandler m_cmdstopeventhndler;

		public LogicalCommand( params object[] aoCmdData ) : base( true )
		{
			m_aoCmdData = aoCmdData;
			m_ilogicalstate = WaitState.GetIntstanse();
		}

		public virtual event CommandStartEventHandler Start
		{
			add { lock( SyncRoot ) { m_cmdstarteventhndler += value; } }
			remove { lock( SyncRoot ) { m_cmdstarteventhndler -= value; } }
		}

		public virtual event CommandStopEventHandler Stop
		{
			add { lock( SyncRoot ) { m_cmdstopeventhndler += value; } }
			remove { lock( SyncRoot ) { m_cmdstopeventhndler -= value; } }
		}

		#region ILogicalCommand Members

		public virtual object[] GetCommandData()
		{
			return m_aoCmdData;
		}

		public virtual void SetCommandData( int nIndex, object oData )
		{
			m_aoCmdData[nIndex] = oData;
		}

		/// <summary>
		/// Moves the command to ExecutionState and raises Start.
		/// </summary>
		public virtual void StartCommand()
		{
			SetState( ExecutionState.GetIntstanse() );
			OnStart( m_cmdstarteventhndler, new CommandStartEventArgs() );
		}

		/// <summary>
		/// Runs OnExecutionStarting, CommandExecution and OnExecutionStoped.
		/// </summary>
		public virtual ExecuteResult ExecuteCommand( ICommandQueue icmdqueue )
		{
			OnExecutionStarting();
			ExecuteResult er = CommandExecution( icmdqueue );
			OnExecutionStoped();
			return er;
		}

		/// <summary>
		/// Moves the command to its end state (CancelState when canceled, ErrorState when it holds
		/// an exception or the result is -1 because the command threw, else SuccessState), raises Stop and returns the result it was given.
		/// </summary>
		public virtual ExecuteResult StopCommand( ExecuteResult executeresult )
		{
			ISafeState isafestate = GetState() as ISafeState;
			if( isafestate != null && isafestate.GetCanceled() )
			{
				SetState( CancelState.GetIntstanse() );
			}
			else if( isafestate != null && ( isafestate.GetException() != null || executeresult == (ExecuteResult) (-1) ) )
			{
				SetState( ErrorState.GetIntstanse( isafestate ) );
			}
			else
			{
				SetState( SuccessState.GetIntstanse() );
			}

			OnStop( m_cmdstopeventhndler, new CommandStopEventArgs() );
			return executeresult;
		}

		#endregion

		/// <summary>
		/// Gets the data the command was made with.
		/// </summary>
		public virtual object[] GetCommandAgrs()
		{
			return m_aoCmdData;
		}

		public virtual ILogicalState GetState()
		{
			return m_ilogicalstate;
		}

		public virtual ILogicalState SetState( ILogicalState ilogicalstate )
		{
			if( IsSynchronized )
			{
				Monitor.Enter( SyncRoot );
			}

			try
			{
				OnStateChanging( ilogicalstate );
				m_ilogicalstate = ilogicalstate;
				OnStateChanged();
				return m_ilogicalstate;
			}
			finally
			{
				if( IsSynchronized )
				{
					Monitor.Exit( SyncRoot );
				}
			}
		}

		/// <summary>
		/// The work of the command; override it. The base does nothing and succeeds.
		/// </summary>
		protected virtual ExecuteResult CommandExecution( ICommandQueue icmdqueue )
		{
			return ExecuteResult.CommandSuccessful;
		}

		protected virtual void OnExecutionStarting()
		{
		}

		protected virtual void OnExecutionStoped()
		{
		}

		protected virtual void OnStateChanging( ILogicalState ilogicalstate )
		{
		}

		protected virtual void OnStateChanged()
		{
		}

		protected virtual void OnStart( CommandStartEventHandler cmdstarteventhndler, CommandStartEventArgs cmdstarteventargs )
		{
			if( cmdstarteventhndler != null )
			{
				cmdstarteventhndler( this, cmdstarteventargs );
			}
		}

		protected virtual void OnStop( CommandStopEventHandler cmdstopeventhndler, CommandStopEventArgs cmdstopeventargs )
		{
			if( cmdstopeventhndler != null )
			{
				cmdstopeventhndler( this, cmdstopeventargs );
			}
		}
	}
}
