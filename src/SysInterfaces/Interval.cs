namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Range of progress values from Begin to End.
    /// </summary>
    public class Interval
    {
        private int m_nBegin;
        private int m_nEnd;

        public Interval(int nBegin, int nEnd)
        {
            m_nBegin = nBegin;
            m_nEnd = nEnd;
        }

        public int Begin
        {
            get { return m_nBegin; }
        }

        public int End
        {
            get { return m_nEnd; }
        }
    }
}
