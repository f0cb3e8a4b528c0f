using System;
using GalviRen._PAL;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
    /// <summary>
    /// The animation manager implementation for the OpenGL ES 2.0
    /// infrastructure.
    /// </summary>
    internal class AnimationManagerImpl : AnimationManager
    {

        /// <summary>
        /// The internal render manager implementation.
        /// </summary>
        private RenderManager mRenderManager;

        /// <summary>
        /// The animation timer object.
        /// </summary>
        private IAnimationTimer mAnimationTimer;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationManagerImpl"/>
        /// class.
        /// </summary>
        /// <param name="renderManager">
        /// The render manager that will service rendering requests.
        /// </param>
        /// <param name="timer">
        /// The animation timer that will initiate the rendering.
        /// </param>
        public AnimationManagerImpl(RenderManager renderManager, IAnimationTimer timer)
        {
            // Store the render manager.
            mRenderManager = renderManager;
            mAnimationTimer = timer;
            // The timer drives both drawing and animation through this single handler.
            mAnimationTimer.RenderFrame += mAnimationTimer_RenderFrame;
        }
        
        /// <summary>
        /// Triggers the animation to update.
        /// </summary>
        public override void Trigger()
        {
            // Start(true) asks for a single render frame, while SetAnimating uses Start(false) for
            // continuous frames.
            mAnimationTimer.Start(true);
        }

        /// <summary>
        /// Handles the rendering frame event from the animation timer.
        /// </summary>
        void mAnimationTimer_RenderFrame(int time)
        {
            // Render the frame.
            mRenderManager.RenderFrame();

            // Run the animations.
            RunAnimations(time);

            // Check if an additional render frame is necessary.
            if (mRenderManager.UpdateRenderState())
            {
                // Queue the animation.
                mAnimationTimer.Start(true);
            }
        }

        /// <summary>
        /// Sets the animating flag.
        /// </summary>
        /// <param name="animating">
        /// A boolean flag that determines whether or not the animating flag should
        /// be set to true (animating) or false.
        /// </param>
        protected override void SetAnimating(bool animating)
        {
            if (animating)
            {
                mAnimationTimer.Start(false);
            }
            else
            {
                mAnimationTimer.Stop();
            }
        }

    } // class
} // namespace
