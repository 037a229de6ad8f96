namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Command that a command queue starts, executes and stops.
    /// </summary>
    public interface ILogicalCommand
    {
        void StartCommand();

        ExecuteResult ExecuteCommand(ICommandQueue icmdqueue);

        ExecuteResult StopCommand(ExecuteResult executeresult);

        object[] GetCommandData();

        void SetCommandData(int nIndex, object oData);
    }
}
