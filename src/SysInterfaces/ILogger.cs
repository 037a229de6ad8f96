namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Writes messages to a log.
    /// </summary>
    public interface ILogger
    {
        void Write(string Message, LogInfoLevel Level, string UnitName);

        void Write(string Message, LogInfoLevel Level);

        void Write(string Message);
    }
}
