using System;

namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Queue that runs logical commands; a running command gets it as its argument.
    /// Disposing it drops the waiting commands and ends its worker.
    /// </summary>
    public interface ICommandQueue : IDisposable
    {
    }
}
