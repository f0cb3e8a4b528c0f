using System;
using GalviRen._PAL;

namespace GalviRen.Core.Graphics.Rendering
{
    /// <summary>
    /// An animation, started by calling the Animate method on the animation
    /// manager.
    /// </summary>
    public class Animation
    {

        /// <summary>
        /// Gets the animation manager that owns the animation.
        /// </summary>
        private AnimationManager mManager;

        /// <summary>
        /// Gets the frame handler.
        /// </summary>
        private Action<int> mFrame;

        /// <summary>
        /// Gets a boolean that determines if the animation has been started.
        /// </summary>
        private bool mIsStarted;

        /// <summary>
        /// Gets a value that determines how far the frame count has slipped
        /// forward from the time it was started.
        /// </summary>
        private int mDelta = -1;

        /// <summary>
        /// Represents the time that the item had stopped.
        /// </summary>
        private int? mStopped;

        /// <summary>
        /// Initializes a new instance of the <see cref="Animation"/> class.
        /// </summary>
        internal Animation(AnimationManager manager, Action<int> frame)
        {
            mManager = manager;
            mFrame = frame;
        }

        /// <summary>
        /// Determines if the animation is started.
        /// </summary>
        /// <returns>
        /// A boolean that determines if the animation is started.
        /// </returns>
        public bool IsStarted()
        {
            return mIsStarted;
        }

        /// <summary>
        /// Starts the animation.
        /// </summary>
        /// <returns>
        /// The animation that was started.
        /// </returns>
        public Animation Start()
        {
            if (!IsStarted())
            {
                // mStopped is null on the first start, so the frame time counts from now.
                if (mStopped == null)
                {
                    // Start the tracking.
                    mDelta = PAL.GetTime();
                }
                else
                {
                    // Take into account the "skipped" time.
                    mDelta = PAL.GetTime() - (mStopped.Value - mDelta);
                }

                mIsStarted = true;
                // The flag is set before the manager is told, so a second Start call does nothing.
                mManager.Start(this);
            }

            return this;
        }

        /// <summary>
        /// Stops the animation.
        /// </summary>
        /// <returns>
        /// The animation that was stopped.
        /// </returns>
        public Animation Stop()
        {
            if (IsStarted())
            {
                mManager.Stop(this);
                mIsStarted = false;

                // Store when it was stopped.
                mStopped = PAL.GetTime();
            }

            return this;
        }

        /// <summary>
        /// Runs the frame for the given animation frame.  This causes the timer
        /// object to be set with a value of time - startTime.
        /// </summary>
        /// <param name="time">
        /// The time at which update occured.
        /// </param>
        internal void RunFrame(int time)
        {
            // The frame handler receives the elapsed animation time, not the absolute clock time.
            mFrame(time - mDelta);
        }

    } // class
} // namespace
