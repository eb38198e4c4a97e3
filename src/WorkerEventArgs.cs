/*
 * Event arguments that pass an untyped object array of parameters, plus a derived type that adds a
 * WorkerDelegate field beside them.
 */
using System;

namespace Sage.Business.Shared
{
	public class WorkerEventArgs : EventArgs
	{
		public object[] Parameters;

		public WorkerEventArgs()
		{
		}
			
		public WorkerEventArgs(object[] args)
		{
			Parameters = args;
		}
	}

  // Event arguments that carry the delegate where the event was triggered
	public class WorkerHandlerEventArgs : WorkerEventArgs
	{
		public WorkerDelegate WorkerDelegate;

		/// <summary>
		/// Parameters stays null here, because the base parameterless constructor runs.
		/// </summary>
		public WorkerHandlerEventArgs(WorkerDelegate workerDelegate)
		{
			WorkerDelegate = workerDelegate;
		}

		public WorkerHandlerEventArgs(WorkerDelegate workerDelegate, object[] args) : base(args)
		{
			WorkerDelegate = workerDelegate;
		}

	}
}
