/*
 * Declares the COM-visible event raised with only a sender to signal a terminal change.
 */
using System.Runtime.InteropServices;

namespace SBSSHTerm
{
	[ComVisible(true)]
	public delegate void TSBTerminalChangeNotificationEvent(object Sender);
}
