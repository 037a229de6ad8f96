/*
 * Declares four event-handler delegate signatures, each taking the raising object as sender plus
 * its own event-arguments type.
 */
namespace Quest.Compare.General.SysInterfaces
{
    public delegate void EventHandlerAdv(object sender, EventArgsAdv e);
    public delegate void CommandStartEventHandler(object sender, CommandStartEventArgs e);
    public delegate void CommandStopEventHandler(object sender, CommandStopEventArgs e);
    public delegate void CommandExecutingEventHandler(object sender, CommandExecutingEventArgs e);
}
