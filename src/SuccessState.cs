/*
 * An EndState that GetIntstanse creates anew on each call, always passing true for
 * synchronization.
 */
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	public class SuccessState : EndState
	{
		protected internal SuccessState(bool bIsSynchronized) : base (bIsSynchronized)
		{
			
		}
		public static ILogicalState GetIntstanse()
		{
			return new SuccessState(true);
		}
	}
}
