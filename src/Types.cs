/*
 * Declares the delegate signatures for timer, theme, registry match and search, pooled-thread and
 * thread-end events, along with enums for the kinds of registry match and for how exceptions are
 * reported.
 */
namespace Quest.Compare.General.Sys
{
	public delegate void TimerEventHandler(object sender, TimerEventArgs args);
	public delegate void ThemeHandler(object sender, ThemeEventArgs e);
    public delegate void RegistryMatchEventHandler(
        object sender,
        RegistryMatchEventArgs e);
    public delegate void RegistrySearchEventHandler(
        object sender,
        RegistrySearchEventArgs e);

    public enum MatchType
    {
        KeyMatch,
        ValueMatch,
        DataMatch
    }
    public enum ExceptionTypes
    {
        OnlyLog,
        OnlyMess,
        LogAndMess,
        Hide,
        InnerException
    };
    /// <summary>
    /// Takes an untyped parameter object and returns an untyped result, so callers cast both.
    /// </summary>
    public delegate object PoolThreadProcedure(object oParams);
    /// <summary>
    /// Handler of the event that tells that all thread procedures have stopped.
    /// </summary>
    public delegate void ThreadProcEndEventHandler(object sender, ThreadProcEndEventArgs e);
}
