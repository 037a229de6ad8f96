using System.Collections;

using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// class for advanced queue
	/// </summary>
	public class QueueAdv : Queue, IQueueAdv
	{
	}
}
