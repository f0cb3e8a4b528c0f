/*
 * Schedules actions either on a queue or on the UI, with reset.
 */
using System;

namespace GalviRen.Core.Download
{
	public interface IDownloadDispatcher
	{
		void QueueDispatch(Action action);
		void RunOnUI(Action action);
		void Reset();
	}
}
