/*
 * Walks a registry key and all its subkeys on a low-priority background thread, testing key names,
 * value names, and string or multi-string data against one regular expression. Setting
 * EnableRaisingEvents to true builds the Regex and starts the thread. Setting it to false makes
 * the walk stop at its next loop check and waits for the thread to end. Events are raised on the
 * search thread, or posted through SynchronizingObject with BeginInvoke when one is set.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace Quest.Compare.General.Sys
{
	public class RegistrySearcher
	{
		/// <summary>
		/// The search thread reads this in its loop conditions as the stop signal. It is written
		/// from the caller's thread without any locking.
		/// </summary>
		bool enableRaisingEvents;
		bool includeData = true;
		bool includeKeys = true;
		bool includeValues = true;

		/// <summary>
		/// Built in Start and cleared in Stop, so it is only valid while a search runs.
		/// </summary>
		Regex regEx;

		string searchRegularExpression;
		string startKeyName;

		ISynchronizeInvoke synchronizingObject;
		Thread thread;

        #region

		public event EventHandler Completed;
		public event RegistryMatchEventHandler Matched;
		public event RegistrySearchEventHandler Searching;

		/// <summary>
		/// Nothing is checked here. An invalid pattern only fails later in Start, where the
		/// EnableRaisingEvents setter wraps the error in RegHelperException.
		/// </summary>
		public RegistrySearcher( string startKeyName, string searchRegularExpression )
		{
			if( RegistryWrapper.TraceEnabled )
			{
				RegistryWrapper.Trace( "Searching key " + startKeyName + ", with regular expression " + searchRegularExpression );
			}

			this.startKeyName				= startKeyName;
			this.searchRegularExpression	= searchRegularExpression;
		}

		public bool EnableRaisingEvents
		{
			get { return enableRaisingEvents; }
			set
			{
				try
				{
					// The flag is stored before Start or Stop runs. Setting false therefore lets
					// the walk leave its loops before Stop joins the thread, and setting true
					// twice starts no second thread.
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

        public bool IncludeData
        {
            get { return includeData; }
            set { includeData = value; }
        }

        public bool IncludeKeys
        {
            get { return includeKeys; }
            set { includeKeys = value; }
        }

        public bool IncludeValues
        {
            get { return includeValues; }
            set { includeValues = value; }
        }

		public string SearchRegularExpression
		{
			get { return searchRegularExpression; }
		}

		public string StartKeyName
		{
			get { return startKeyName; }
		}

		public ISynchronizeInvoke SynchronizingObject
		{
			get { return synchronizingObject; }
			set { synchronizingObject = value; }
		}

        #endregion

        #region

		void OnCompleted()
		{
			if( Completed != null )
			{
				if( synchronizingObject != null )
				{
					// BeginInvoke returns at once, so with a synchronizing object the handlers may
					// run after the search has moved on or finished.
					synchronizingObject.BeginInvoke( Completed, new object[] { this, new EventArgs() } );
				}
				else
				{
					Completed( this, new EventArgs() );
				}
			}
		}

		void OnMatch( string keyName )
		{
			OnMatch( keyName, null, null );
		}

		void OnMatch( string keyName, string valueName )
		{
			OnMatch( keyName, valueName, null );
		}

		/// <summary>
		/// valueName is null for a key-name match, and valueData is null for a value-name match. A
		/// data match passes the whole value, including the entire string array.
		/// </summary>
		void OnMatch( string keyName, string valueName, object valueData )
		{
			if( Matched != null )
			{
				if( synchronizingObject != null )
				{
					synchronizingObject.BeginInvoke( Matched, new object[] { this, new RegistryMatchEventArgs( keyName, valueName, valueData ) } );
				}
				else
				{
					Matched( this, new RegistryMatchEventArgs( keyName, valueName, valueData ) );
				}
			}
		}

		void OnSearching( string keyName )
		{
			if( Searching != null )
			{
				if( synchronizingObject != null )
				{
					synchronizingObject.BeginInvoke( Searching, new object[] { this, new RegistrySearchEventArgs( keyName ) } );
				}
				else
				{
					Searching( this, new RegistrySearchEventArgs( keyName ) );
				}
			}
		}

		/// <summary>
		/// Completed is raised in every case, including when the start key is refused with a
		/// SecurityException. Other exceptions also raise Completed, but they are not caught here.
		/// </summary>
		void SearchRegistry()
		{
			try
			{
				try
				{
					using( RegistryKey registryKey = RegistryHelper.OpenKey( startKeyName ) )
					{
						SearchRegistryKey( registryKey );
					}
				}
				catch( System.Security.SecurityException e )
				{
					RegistryWrapper.Trace( e.ToString() );
					return;
				}
			}
			finally
			{
				OnCompleted();
			}
		}

		void SearchRegistryKey( RegistryKey registryKey )
		{
			if( RegistryWrapper.TraceEnabled )
			{
				RegistryWrapper.Trace( "Searching key " + registryKey.Name );
			}

			OnSearching( registryKey.Name );

			// The pattern is tested against the full key name, including its root hive, not just
			// the last segment.
			if( includeKeys && regEx.IsMatch( registryKey.Name ) )
			{
				if( RegistryWrapper.TraceEnabled )
				{
					RegistryWrapper.Trace( "Matching key " + registryKey.Name );
				}

				OnMatch( registryKey.Name );
			}

			if( includeValues || includeData )
			{
				string[] valueNames = registryKey.GetValueNames();

				// Both loops check enableRaisingEvents on each pass, so a Stop from another thread
				// ends the walk between values or between keys.
				for( int i = 0; i < valueNames.Length && enableRaisingEvents; i++ )
				{
					SearchRegistryValue( registryKey, valueNames[i] );
				}
			}

			string[] subKeyNames = registryKey.GetSubKeyNames();

			for( int i = 0; i < subKeyNames.Length && enableRaisingEvents; i++ )
			{
				try
				{
					// Subkeys are opened read-only. A SecurityException on one skips that whole
					// branch, and the walk continues.
					using( RegistryKey subKey = registryKey.OpenSubKey( subKeyNames[i] ) )
					{
						// A subkey deleted since its name was read is skipped.
						if( subKey != null )
						{
							SearchRegistryKey( subKey );
						}
					}
				}
				catch( System.Security.SecurityException e )
				{
					RegistryWrapper.Trace( e.ToString() );
					continue;
				}
			}
		}

		void SearchRegistryValue( RegistryKey registryKey, string valueName )
		{
			if( RegistryWrapper.TraceEnabled )
			{
				RegistryWrapper.Trace( "Searching key " + registryKey.Name + ", value " + valueName );
			}

			if( includeValues && regEx.IsMatch( valueName ) )
			{
				if( RegistryWrapper.TraceEnabled )
				{
					RegistryWrapper.Trace( "Matching key " + registryKey.Name + ", value " + valueName );
				}

				OnMatch( registryKey.Name, valueName );
			}

			// The flag is checked again, since a Matched handler above may have stopped the search.
			if( includeData && enableRaisingEvents )
			{
				// GetValue expands environment variables in expandable strings by default, so the
				// pattern runs on the expanded text. Numeric and binary data are never tested.
				object valueData = registryKey.GetValue( valueName );

				if( valueData is string )
				{
					if( regEx.IsMatch( (string)valueData ) )
					{
						OnMatch( registryKey.Name, valueName, valueData );
					}
				}
				else if( valueData is string[] )
				{
					// A multi-string value raises one event at its first matching element, not one
					// event per element.
					foreach( string text in (string[])valueData )
					{
						if( regEx.IsMatch( text ) )
						{
							OnMatch( registryKey.Name, valueName, valueData );
							break;
						}
					}
				}
			}
		}

		void Start()
		{
			// The thread is not reset when a search finishes on its own. Starting again therefore
			// needs EnableRaisingEvents set to false first.
			if( thread == null )
			{
				regEx	= new Regex( searchRegularExpression );

				thread	= new Thread( SearchRegistry );
				thread.Priority   = ThreadPriority.Lowest;
				thread.IsBackground = true;
				thread.Start();
			}
		}

		void Stop()
		{
			if( thread != null )
			{
				// A handler running on the search thread that turns the search off would otherwise
				// join its own thread and deadlock. Skipping the join lets the loops end through
				// the flag instead.
				if( thread != Thread.CurrentThread )
				{
					thread.Join();
				}

				thread = null;
				regEx  = null;
			}
		}
        #endregion
	}
}
