/*
 * Keeps a command's progress as two plain counters, the current index and the current step, each
 * paired with an Interval that bounds it. Both intervals start as 0 to 0 and both counters at 0.
 * Each setter stores its argument and hands the stored value back, so a caller can assign and read
 * in one expression.
 */
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Progress of a command: the current index and step inside their intervals.
	/// </summary>
	public class CommandProgress : SynchronizedObj, ICommandProgress
	{
		private Interval m_intervalIndex = new Interval( 0, 0 );
		private Interval m_intervalStep = new Interval( 0, 0 );
		private int m_nCurrentIndex;
		private int m_nCurrentStep;

		public CommandProgress( bool bIsSynchronized ) : base( bIsSynchronized )
		{
		}

		public virtual Interval GetIndexInterval()
		{
			return m_intervalIndex;
		}

		/// <summary>
		/// No check ties the current index to this interval: SetCurrentIndex accepts any value,
		/// inside Begin..End or not.
		/// </summary>
		public virtual Interval SetIndexInterval( Interval value )
		{
			m_intervalIndex = value;
			return m_intervalIndex;
		}

		public virtual int GetCurrentIndex()
		{
			return m_nCurrentIndex;
		}

		public virtual int SetCurrentIndex( int nIndex )
		{
			m_nCurrentIndex = nIndex;
			return m_nCurrentIndex;
		}

		public virtual Interval GetStepInterval()
		{
			return m_intervalStep;
		}

		public virtual Interval SetStepInterval( Interval value )
		{
			m_intervalStep = value;
			return m_intervalStep;
		}

		public virtual int GetCurrentStep()
		{
			return m_nCurrentStep;
		}

		public virtual int SetCurrentStep( int nStep )
		{
			m_nCurrentStep = nStep;
			return m_nCurrentStep;
		}
	}
}
