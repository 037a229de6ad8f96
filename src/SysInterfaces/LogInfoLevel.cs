namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Level of a log message, from the least to the most important.
    /// </summary>
    public enum LogInfoLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
