using System;

namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Compare states of an offset block.
    /// </summary>
    [Flags]
    public enum ICNSOffsetBlock_States
    {
        None = 0,
        IsEqual = 1,
        IsMoved = 2,
        IsChanged = 4
    }
}
