namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Result of a command. CommandQueue keeps -1 ("no result yet") and Int32.MaxValue ("queue
    /// empty") for itself, so no member takes them.
    /// </summary>
    public enum ExecuteResult
    {
        CommandUndefined = 0,
        CommandSuccessful = 1,
        NeedContinue = 2,
        Failed = 3,
        FaultedCommand = 4,
        CloseCommandQueue = 5
    }
}
