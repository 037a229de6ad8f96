/*
 * Adds nothing to ProgressiveState. Its GetIntstanse hides the base method and returns a
 * synchronized WaitState.
 */
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for WaitState.
	/// </summary>
	public class WaitState : ProgressiveState
	{
		protected internal WaitState( bool bIsSynchronized ) : base( bIsSynchronized )
		{
		}

		public static new ILogicalState GetIntstanse()
		{
			return new WaitState( true );
		}
    }
}
