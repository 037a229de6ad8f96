namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Thread tools.
    /// </summary>
    public static class ThreadUtil
    {
        /// <summary>
        /// Procedure that ThreadEventArgs hands on with its data.
        /// </summary>
        public delegate void DelegateWrapper(object oData);
    }
}
