using GalviRen.Core.Graphics.Scene;
using OpenTK;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
    /// <summary>
    /// Represents a rendering engine that is maintained within the game view
    /// itself.  Previously, the rendering engine was separated from the
    /// view, but this required the OpenGL context to be shared across threads.
    /// In the preset implementation, shared contexts are not supported on all
    /// platforms.
    /// </summary>
    public class Engine
    {

        /// <summary>
        /// Represents the animation manager whose sole purpose is to initiate
        /// an animation to trigger the rendering of the scene when the root
        /// node is added or changed, and the camera view is added or changed.
        /// </summary>
        /// <remarks>
        /// The animation manager's frame delegate is responsible for rendering
        /// the graphics.
        /// </remarks>
        private AnimationManager mAnimationManager;

        /// <summary>
        /// Gets the manager that is responsible for updating the view
        /// information such as the projection and view matrices.
        /// </summary>
        private IViewportManager mViewportManager;

        /// <summary>
        /// The render manager to which all rendering needs are delegated.
        /// </summary>
        private RenderManager mRenderManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="Engine"/>
        /// class.
        /// </summary>
        /// <param name="viewportManager">
        /// The manager that is responsible for updating the view information
        /// such as the projection and view matrices.
        /// </param>
        /// <param name="timer">
        /// The animation timer that drives the rendering.
        /// </param>
        public Engine(IViewportManager viewportManager, IAnimationTimer timer)
        {
            // The render manager must exist before the animation manager, which keeps a reference
            // to it.
            mViewportManager = viewportManager;
            mRenderManager = new RenderManager(mViewportManager);
            mAnimationManager = new AnimationManagerImpl(mRenderManager, timer);
        }

        /// <summary>
        /// Gets the current projection matrix.
        /// </summary>
        public Matrix4 Projection
        {
            get { return mRenderManager.Projection; }
        }

        /// <summary>
        /// Gets a boolean flag that determines if the view is dirty.  The
        /// dirty flag is then reset.
        /// </summary>
        public bool GetDirtyFlagAndClearIfDirty()
        {
            return mRenderManager.GetDirtyFlagAndClearIfDirty();
        }
        
        /// <summary>
        /// Gets or sets the node that contains the scene to be rendered.
        /// </summary>
        public Node SceneNode
        {
            get
            {
                return mRenderManager.SceneNode;
            }

            set
            {
                // The scene node is stored before the trigger so that the queued frame sees the
                // new scene.
                mRenderManager.SceneNode = value;

                // Trigger a new animation so that the render loop updates
                // and draws the new format.
                mAnimationManager.Trigger();
            }
        }

        /// <summary>
        /// Gets or sets a node that represents the view within which to draw
        /// the scene that is assigned to the engine.
        /// </summary>
        public Node CameraNode
        {
            get
            {
                return mRenderManager.CameraNode;
            }
            
            set
            {
                // The camera node is stored before the trigger so that the queued frame sees the
                // new camera.
                mRenderManager.CameraNode = value;

                // Trigger a new animation so that the render loop updates
                // and draws the new format.
                mAnimationManager.Trigger();
            }
        }

        /// <summary>
        /// Resets the render engine to an initial state.
        /// </summary>
        public void Reset()
        {
            // Only cached render resources are cleared; the scene and camera nodes are kept.
            mRenderManager.Reset();
        }

        /// <summary>
        /// Gets a reference to the animation manager that is managing
        /// animations for the engine.
        /// </summary>
        public AnimationManager AnimationManager
        {
            get { return mAnimationManager; }
        }

    } // class
} // namespace
