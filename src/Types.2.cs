namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Work item for a pool thread; it takes and returns untyped state.
    /// </summary>
    public delegate object PoolThreadProcedure(object oParams);
    /// <summary>
    /// Handler of the event that tells that all thread procedures have stopped.
    /// </summary>
    public delegate void ThreadProcEndEventHandler(object sender, ThreadProcEndEventArgs e);
}
