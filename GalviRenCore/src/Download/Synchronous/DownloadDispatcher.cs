using System;

namespace GalviRen.Core.Download.Synchronous
{
    /// <summary>
    /// An action that dispatches downloads synchronously as it is executed.
    /// </summary>
    public class DownloadDispatcher : IDownloadDispatcher
    {
        /// <summary>
        /// Runs the dispatch action immediately on the calling thread.
        /// </summary>
        /// <param name="action">
        /// The action to perform.
        /// </param>
        public void QueueDispatch(Action action)
        {
            if (action != null)
            {
                // The action runs on the calling thread before this method returns; a null action
                // is ignored.
                action();
            }
        }
        
        /// <summary>
        /// Executes the specified action within the user interface thread.
        /// </summary>
        /// <param name="action">
        /// The action to execute.
        /// </param>
        public void RunOnUI(Action action)
        {
            if (action != null)
            {
                // No thread switch happens here; the caller's thread is treated as the UI thread.
                action();
            }
        }

        /// <summary>
        /// Resets the dispatcher so that requests can continue to be made.
        /// </summary>
        public void Reset()
        {
        }

    } // class
} // namespace
