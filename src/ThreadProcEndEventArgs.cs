using System;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Results and errors of the procedures that RunThreadProcsHelper ran, by their index.
    /// </summary>
    public class ThreadProcEndEventArgs : EventArgs
    {
        private Exception[] m_aexcErrors;
        private object[] m_aoResults;

        public Exception[] Errors
        {
            get { return m_aexcErrors; }
            set { m_aexcErrors = value; }
        }

        public object[] Results
        {
            get { return m_aoResults; }
            set { m_aoResults = value; }
        }
    }
}
