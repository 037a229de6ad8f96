using System;

namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Arguments of the events of a command queue.
    /// </summary>
    public class EventArgsAdv : EventArgs
    {
    }
}
