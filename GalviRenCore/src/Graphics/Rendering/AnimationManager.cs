using System.Collections.Generic;

namespace GalviRen.Core.Graphics.Rendering
{
    /// <summary>
    /// An object that performs per-frame updates as queued by the user.
    /// </summary>
    public abstract class AnimationManager
    {

        /// <summary>
        /// Gets the list of animations that have been started.
        /// </summary>
        private List<Animation> mStartedAnimations = new List<Animation>();
        
        /// <summary>
        /// Queues the specified function as an animation.
        /// </summary>
        /// <param name="frame">
        /// The function that represents the animation frame.
        /// </param>
        /// <returns>
        /// The animation.
        /// </returns>
        public Animation Add(System.Action<int> frame)
        {
            // The returned animation does not run until Start is called.
            return new Animation(this, frame);          
        }

        /// <summary>
        /// Triggers the animation manager to initiate.  It may not be initiated
        /// already.
        /// </summary>
        public abstract void Trigger();

        /// <summary>
        /// Starts the given animation.
        /// </summary>
        /// <param name="animation">
        /// The animation to start.
        /// </param>
        internal void Start(Animation animation)
        {
            // Only the first started animation switches animating on; the ones after it just join
            // the list.
            mStartedAnimations.Add(animation);

            // The first item starts animations.
            if (mStartedAnimations.Count == 1)
            {
                SetAnimating(true);
            }
        }

        /// <summary>
        /// Stops the given animation.  If the animation had not been started,
        /// this method has no effect.
        /// </summary>
        /// <param name="animation">
        /// The animation to stop.
        /// </param>
        internal void Stop(Animation animation)
        {
            // Removing an animation that is not in the list is harmless, but if the list is
            // already empty, SetAnimating(false) is called again.
            mStartedAnimations.Remove(animation);

            // There are no more animations.
            if (mStartedAnimations.Count == 0)
            {
                SetAnimating(false);
            }
        }

        /// <summary>
        /// Runs the started animations.
        /// </summary>
        /// <param name="time">
        /// The time interval represented by the animation frame.
        /// </param>
        protected void RunAnimations(int time)
        {
            // A copy is run, so a frame handler that starts or stops animations skips none; one
            // stopped during the loop does not run.
            foreach (var animation in mStartedAnimations.ToArray())
            {
                if (animation.IsStarted())
                    animation.RunFrame(time);
            }
        }

        /// <summary>
        /// Sets the animating flag to true or false.
        /// </summary>
        /// <param name="animating">
        /// The value of the flag.
        /// </param>
        protected abstract void SetAnimating(bool animating);

    } // class
} // namespace
