/*
 * An end state that takes its synchronization flag and its exception from the given safe state, so
 * the error captured there travels on into the base end state.
 */
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for ErrorState.
	/// </summary>
	public class ErrorState : EndState	{
		
		//------------------------------------------------------------ 
		// получить экземпляр состояния
		public static ILogicalState GetIntstanse(ISafeState isafestate) {
			return new ErrorState(isafestate);
		}

		//------------------------------------------------------------ 
		// Конструктор
		protected internal ErrorState(ISafeState isafestate) : 
			base(isafestate.IsSynchronized) {
			// m_exc is not declared here, so it is a field inherited from the base class.
			m_exc   = isafestate.GetException();
		}

	}
}
