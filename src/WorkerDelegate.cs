/*
 * Two event-handler delegate types; WorkerHandler's arguments also carry a WorkerDelegate.
 */
namespace Sage.Business.Shared
{
	public delegate void WorkerDelegate(object sender, WorkerEventArgs args);
	public delegate void WorkerHandler(object sender, WorkerHandlerEventArgs args);
}
