using System;

namespace GalviRen.Core.Download
{
	/// <summary>
	/// Progress of a long operation: a fraction from 0 to 1, and the count of items done so far
	/// out of the total.
	/// </summary>
	public class ProgressChangedEventArgs : EventArgs
	{
		public ProgressChangedEventArgs(float progress, int current, int total)
		{
			Progress = progress;
			Current = current;
			Total = total;
		}

		public float Progress { get; private set; }

		public int Current { get; private set; }

		public int Total { get; private set; }
	}
}
