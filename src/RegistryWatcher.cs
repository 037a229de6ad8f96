using System;
using System.Threading;
using System.ComponentModel;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Raises RegistryChanged from a lowest-priority background thread whenever something under
	/// KeyName changes.
	/// </summary>
	public class RegistryWatcher
	{
		bool enableRaisingEvents;
		uint hEvent;
		string keyName;
		ISynchronizeInvoke synchronizingObject;
		Thread thread;
		bool watchSubtree = true;

        #region public

		public event EventHandler RegistryChanged;

		public RegistryWatcher( string keyName )
			: this( keyName, true )
		{
		}

		public RegistryWatcher( string keyName, bool watchSubtree )
		{
			if( RegistryWrapper.TraceEnabled )
			{
				RegistryWrapper.Trace( "Watching key " + keyName );
			}

			this.keyName		= keyName;
			this.watchSubtree	= watchSubtree;
		}

		public bool EnableRaisingEvents
		{
			get { return enableRaisingEvents; }
			// Setting true starts the watch thread once. Setting false signals it and waits for
			// it. Other failures are wrapped in RegHelperException.
			set
			{
				try
				{
					enableRaisingEvents = value;

					if( enableRaisingEvents )
					{
						Start();
					}
					else
					{
						Stop();
					}
				}
				catch( RegHelperException )
				{
					throw;
				}
				catch( Exception e )
				{
					RegistryWrapper.Trace( e.ToString() );
					throw new RegHelperException( e.Message, e );
				}
			}
		}

		public string KeyName
		{
			get { return keyName; }
		}

		public ISynchronizeInvoke SynchronizingObject
		{
			get { return synchronizingObject; }
			set { synchronizingObject = value; }
		}

		public bool WatchSubtree
		{
			get { return watchSubtree; }
		}
        #endregion

        #region private

		void OnRegistryChanged()
		{
			if( RegistryChanged != null )
			{
				if( synchronizingObject != null )
				{
					// With a SynchronizingObject the handler is posted asynchronously to that
					// object's thread. Otherwise it runs on the watch thread.
					synchronizingObject.BeginInvoke( RegistryChanged, new object[] { this, new EventArgs() } );
				}
				else
				{
					RegistryChanged( this, new EventArgs() );
				}
			}
		}

		void Start()
		{
			if( thread == null )
			{
				thread = new Thread( WatchForChanges );
				thread.Priority   = ThreadPriority.Lowest;
				thread.IsBackground = true;
				thread.Start();
			}
		}

		void Stop()
		{
			if( thread != null )
			{
				// Kick the thread out of the wait: the watcher is quitting!
				if( hEvent != 0 )
				{
					// Waking the wait lets the loop see enableRaisingEvents as false and leave.
					Win32.SetEvent( hEvent );
					hEvent = 0;
				}

				// Join is skipped when Stop runs on the watch thread itself, such as from an
				// unsynchronized handler, where joining would never return.
				if( thread != Thread.CurrentThread )
				{
					thread.Join();
				}

				thread = null;
			}
		}

		void WatchForChanges()
		{
			uint hKey = 0;

			try
			{
				uint hBaseKey;
				int result;

				hBaseKey = Win32.GetBaseKey( RegistryHelper.GetBaseKeyName( keyName ) );

				// KEY_NOTIFY is the only access needed to request change notifications.
				result = Win32.RegOpenKeyEx( hBaseKey, RegistryHelper.GetSubKeyName( keyName ), 0, Win32.KEY_NOTIFY, out hKey );
				if( result != 0 )
				{
					throw new InvalidOperationException( "Failed to open registry key " + keyName + " - error code " + result );
				}

				hEvent = Win32.CreateEvent( 0, false, false, null );
				if( hEvent == 0 )
				{
					throw new InvalidOperationException( "Failed to create event" );
				}

				while( enableRaisingEvents )
				{
					// A notification fires once, so it is re-armed on every pass. The filter asks for
					// name, attribute, value and security changes, and true makes the call signal
					// hEvent instead of blocking.
					result = Win32.RegNotifyChangeKeyValue( hKey, watchSubtree,
						Win32.REG_NOTIFY_CHANGE_NAME | Win32.REG_NOTIFY_CHANGE_ATTRIBUTES | Win32.REG_NOTIFY_CHANGE_LAST_SET | Win32.REG_NOTIFY_CHANGE_SECURITY,
						hEvent, true );
					if( result != 0 )
					{
						throw new InvalidOperationException( "Failed to receive registry key change notification - error code " + result );
					}

					// Thread waits here for Win32.RegNotifyChangeKeyValue to signal hEvent (registry change): ----------------------

					result = Win32.WaitForSingleObject( hEvent, Win32.INFINITE );
					// 0 is WAIT_OBJECT_0.
					if( result != 0 )
					{
						throw new InvalidOperationException( "Failed to wait for event - error code " + result );
					}

					if( RegistryWrapper.TraceEnabled )
					{
						RegistryWrapper.Trace( "Registry changed" );
					}

					// Checked again because Stop also signals the event, and that wake must not
					// raise RegistryChanged.
					if( enableRaisingEvents )
					{
						OnRegistryChanged();
					}
					// -----------------------------------------------------------------------------------------------------------
				}
			}
			catch( Exception e )
			{
				// A key that can't be opened or watched ends the watch; the error is traced, since
				// nothing on this thread could catch it.
				RegistryWrapper.Trace( e.ToString() );
			}
			finally
			{
				// Releases the key and event whether the loop ended normally or threw.
				if( hKey != 0 )
				{
					Win32.RegCloseKey( hKey );
				}

				if( hEvent != 0 )
				{
					Win32.CloseHandle( hEvent );
					hEvent = 0;
				}                            
			}
		}
        #endregion
    }
}
