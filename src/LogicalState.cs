/*
 * A state object whose locking comes from SynchronizedObj. Its constructor is restricted, so
 * outside code gets instances from GetIntstanse, which always asks for synchronization.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for LogicalState.
	/// </summary>
    [ComVisible( false )]
    public class LogicalState : SynchronizedObj, ILogicalState
    {
        protected internal LogicalState( bool bIsSynchronized ) : base( bIsSynchronized )
		{
		}

		public static ILogicalState GetIntstanse()
		{
			return new LogicalState( true );
		}
    }
}
