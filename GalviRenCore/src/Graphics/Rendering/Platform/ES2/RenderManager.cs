using System;
using System.Collections.Generic;
using System.Diagnostics;
using GalviRen._PAL;
using GalviRen.Core.Graphics.Scene;
using GalviRen.Core.Math;
using OpenTK;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
    /// <summary>
    /// Represents a class that maintains the information that is rendered to
    /// the screen by the OpenGL render engine.  The bridge from the .net
    /// framework to native code is traversed no more than once.
    /// </summary>
    internal class RenderManager
    {
        /// <summary>
        /// Represents the default fov (a quarter of pi) that is used for the
        /// camera.
        /// </summary>
        private const float FOV = MathHelper.PiOver4;

        /// <summary>
        /// Represents the resource list of cached textures and shaders within
        /// the rendering engine.
        /// </summary>
        private Dictionary mResources = new Dictionary();

        /// <summary>
        /// Represents a collection of render states that are to be rendered.
        /// </summary>
        private List<RenderState> mToRender = new List<RenderState>();

        /// <summary>
        /// The viewport manager that can be queried for the projection matrix
        /// information.
        /// </summary>
        private IViewportManager mViewportManager;
        
        /// <summary>
        /// The activator to use for activation and deactivation of the
        /// render states.
        /// </summary>
        private RenderStateActivator mActivator;

        /// <summary>
        /// The render state manager that is used to map the light properties to
        /// a render state.
        /// </summary>
        private RenderStateManager mRenderStateManager;

        /// <summary>
        /// The projection matrix that is used to render the model.
        /// </summary>
        private Matrix4 mProjectionMatrix = new Matrix4();

        /// <summary>
        /// The current root node of the scene.
        /// </summary>
        private Node mSceneNode;

        /// <summary>
        /// The current camera node.
        /// </summary>
        private Node mCameraNode;

        /// <summary>
        /// A list of render states that are being updated in a full render state
        /// update.
        /// </summary>
        private List<RenderState> mRenderStates = new List<RenderState>(250);

        /// <summary>
        /// Represents the most recently viewed version of the scene structure
        /// as indicated by Node.StructuralVersion.
        /// </summary>
        private int mSceneVersion = -1;

        /// <summary>
        /// Represents the most recently viewed version of the camera stucture as
        /// indicated by Node.StructuralVersion.
        /// </summary>
        private int mCameraVersion = -1;

        /// <summary>
        /// An object that tracks the time spent updating the render state.
        /// </summary>
        private Stopwatch mUpdateTracker = new Stopwatch();

        /// <summary>
        /// Represents a list of render states that are updated within the render
        /// manager.
        /// </summary>
        private List<RenderState> renderStates = new List<RenderState>(250);

        /// <summary>
        /// Represents a number used to track the number of updates to the
        /// internal game state.
        /// </summary>
        private int mUpdateCount = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderManager"/> class.
        /// </summary>
        /// <param name="viewportManager">
        /// The viewport manager that can be queried for projection matrix
        /// information.
        /// </param>
        public RenderManager(IViewportManager viewportManager)
        {
            // Store the viewport manager internally.
            mViewportManager = viewportManager;

            // The activator is used by all render states to activate and
            // deactivate render information.
            mActivator = new RenderStateActivator();
            mRenderStateManager = new RenderStateManager(mActivator);
        }

        /// <summary>
        /// Renders the frame to the viewport.
        /// </summary>
        public void RenderFrame()
        {
            // Grab the nearness, and farness.  The distance unit is meters.
            float n = 0.1f;
            // The far plane is 1000 times the near plane, which is 100 meters.
            float f = n * 1000;
            float a = mViewportManager.ViewportRatio;

            // Update the projection matrix.
            Matrix4.CreatePerspectiveFieldOfView(FOV, a, n, f, out mProjectionMatrix);

            // Split the render states into opaque and transparent ones so
            // that the transparent ones are drawn last.
            var opaqueStates = mToRender.FindAll(x => !x.IsTransparent);
            // Transparent states are drawn after all opaque ones so they blend over finished
            // geometry; each group keeps its sorted order.
            var transStates = mToRender.FindAll(x => x.IsTransparent);

            // Update the render states in the specific way.
            mActivator.Reset();
            // The activator is reset and given the projection before any state renders.
            mActivator.UpdateProjectionMatrix(mProjectionMatrix);

            // Render each opaque state.
            for (var i = 0; i < opaqueStates.Count; i++)
            {
                opaqueStates[i].Render();
            }

            // Render each transparent state.
            for (var i = 0; i < transStates.Count; i++)
            {
                transStates[i].Render();
            }
        }

        /// <summary>
        /// Gets the current projection matrix.
        /// </summary>
        public Matrix4 Projection
        {
            get { return mProjectionMatrix; }
            private set { mProjectionMatrix = value; }
        }

        /// <summary>
        /// Resets the resources in the cache.
        /// </summary>
        public void Reset()
        {
            // The render states are cleaned first, then the resource cache is emptied, so a later
            // scene update builds new resources.
            mRenderStateManager.Reset();

            // Clean out the resource collection.
            mResources.Clear();

            // Reset the render state.  Note that we do not reset
            // the activator state because it operates on OpenGL state.
            foreach (var r in mToRender)
            {
                // mToRender and mRenderStates can hold the same states, so some states may be
                // cleaned twice.
                r.Clean();
            }

            mToRender.Clear();

            foreach (var r in mRenderStates)
            {
                r.Clean();
            }

            mRenderStates.Clear();
        }

        /// <summary>
        /// Gets a boolean flag that determines if the view is dirty.  The
        /// dirty flag is then reset.
        /// </summary>
        public bool GetDirtyFlagAndClearIfDirty()
        {
            // This always returns true, so callers always see the view as dirty.
            return true;
        }

        /// <summary>
        /// Synchronously updates the internal render state by checking the
        /// structural state of the scene and camera nodes.  The method returns
        /// whether or not the internal state changed.
        /// </summary>
        public bool UpdateRenderState()
        {
            // Nothing is built until both the scene and the camera are set.
            bool canRun = mCameraNode != null && mSceneNode != null;

            if (!canRun)
            {
                // Do not proceed.
                return false;
            }

            // Check the camera and scene node state.
            bool camNeedsUpdate = mCameraVersion < mCameraNode.StructuralVersion;
            // A version of -1 after a setter call forces a rebuild, since structural versions are
            // compared with less-than.
            bool sceneNeedsUpdate = mSceneVersion < mSceneNode.StructuralVersion;

            if (!camNeedsUpdate && !sceneNeedsUpdate)
            {
                // Nothing to do.
                return false;
            }

            // Track the time that is spent on the update.
            mUpdateTracker.Start();

            // The scene is rebuilt before the camera update, so the camera pass also covers newly
            // created instances.
            if (sceneNeedsUpdate)
            {
                // Update the scene render states.  This is a potentially costly operation because
                // it must do every little thing.
                BeginFullRenderStateUpdate();
                mSceneVersion = mSceneNode.StructuralVersion;
            }

            // Update the states related to the camera.  Assume camera changes are a lot lower
            // cost than all of the scene nodes and directly update these.
            BeginCameraStateUpdate();
            // The camera pass runs on every update, even when only the scene changed, because new
            // instances have no view transform yet.
            mCameraVersion = mCameraNode.StructuralVersion;

            mUpdateTracker.Stop();
            mUpdateCount++;

            // Check if we have skipped a ton of ticks, so start the timing over.
            if (mUpdateCount > 10)
            {
                // The stopwatch is reset every 11 updates, so it only measures the most recent
                // updates.
                mUpdateTracker.Reset();
                mUpdateCount = 0;
            }

            // Update the underlying state.
            return true;
        }

        /// <summary>
        /// Gets or sets the node that represents scene that is being rendered.
        /// </summary>
        public Node SceneNode
        {
            get
            {
                return mSceneNode;
            }

            set
            {
                mSceneNode = value;
                // Setting the version to -1 forces a full rebuild on the next UpdateRenderState.
                mSceneVersion = -1;
            }
        }

        /// <summary>
        /// Gets or sets the node that represents the camera info that can be used
        /// to render the scene.  The camera node must be a child of the scene
        /// node.
        /// </summary>
        public Node CameraNode
        {
            get
            {
                return mCameraNode;
            }

            set
            {
                mCameraNode = value;
                mCameraVersion = -1;
            }
        }

        /// <summary>
        /// Visits a leaf node that is a scene descendant when a new scene is being cached.
        /// </summary>
        /// <param name="node">The node that triggered the visit event.</param>
        /// <param name="state">The current state of variables.</param>
        private void VisitSceneLeaf(Node node, VisitStateData state)
        {
            var mesh = state.Mesh;
            
            // Do not proceed as we only catch mesh data.
            if (mesh == null)
            {
                return;
            }

            // Vertices always exist on meshes and so we create a standard
            // render info for them.  Caching is done on the mesh so that
            // any node that happens to have the same triangles is also shared.
            // Vertices are shared across various other mesh elements.
            string key = mesh.Key;
            // Meshes are shared by key, so nodes with the same mesh key reuse one GPU buffer.
            var ri = (RenderMesh)mResources[key];

            if (ri == null)
            {
                ri = new RenderMesh(mesh, state.VertexColors, true);
                mResources[key] = ri;
            }

            // We also defensively cache normals, but the semanics here are slightly
            // different.  We will not cache them in the case where they differ.
            RenderNormals rn = null;
            ArraySegment<float>? norms = state.MeshNormals;
            bool stageNormals = false;

            if (norms.HasValue)
            {
                key = "n-" + mesh.Key;
                rn = (RenderNormals)mResources[key];
                ArraySegment<float> normalsArray = norms.Value;
                // Cached normals are replaced when the segment differs, so the same mesh with
                // different normals overwrites the cache entry.
                stageNormals = rn == null || rn.Normals != normalsArray;

                if (stageNormals)
                {
                    rn = new RenderNormals(normalsArray);

                    // Cache it.
                    mResources[key] = rn;
                }
            }

            // Render info.
            var appearance = new RenderAppearance
            {
                AmbientIntensity = state.AmbientIntensity ?? 0,
                DiffuseIntensity = state.DiffuseIntensity ?? 0,
                SpecularIntensity = state.SpecularIntensity ?? 0,
                Reflectivity = state.Reflectivity ?? 0,
                TextureAngle = state.TextureAngle ?? 0,
                TextureScaleFactor = state.TextureScaleFactor ?? 0,
                UniformColor = state.UniformColor
            };

            // Can we handle a texture coordinate format?
            RenderTextureCoordinates rtc = null;
            RenderTextureImage rti = null;
            var image = state.TextureImage;
            var textureCoordinates = state.TextureCoordinates;

            if (image != null && textureCoordinates.HasValue)
            {
                // Determine what to do with the texture coordinates.
                string imageKey = image.Key;
                string texKey = "tc-" + mesh.Key;
                // ToArray copies only when the segment covers part of its array.
                var coordsArray = ToArray(textureCoordinates.Value);
                rtc = (RenderTextureCoordinates)mResources[texKey];

                // Cached coordinates are reused by mesh key even if their values differ.
                if (rtc == null)
                {
                    rtc = new RenderTextureCoordinates(coordsArray, true);
                    mResources[texKey] = rtc;
                }

                // Images are cached by image key, independent of the mesh.
                rti = (RenderTextureImage)(mResources[imageKey] ?? (mResources[imageKey] = new RenderTextureImage(image, false, true)));
            }

            // Update the transform appropriately.
            var modelTransform = state.ModelTransform;
            var worldTransform = state.WorldTransform;
            // The model transform is applied before the world transform; the multiply order
            // matters for the result.
            var renderTransform = Transform.Identity(null);

            if (modelTransform != null)
            {
                Transform.Multiply(renderTransform, renderTransform, modelTransform);
            }

            if (worldTransform != null)
            {
                Transform.Multiply(renderTransform, renderTransform, worldTransform);
            }

            // Find an appropriate render state.
            var renderState = mRenderStateManager.GetRenderState(state, ri, appearance, rti, rtc);

            // Handle the case where we have not yet established a render pipeline.
            if (renderState == null)
            {
                // A node with no matching render state is dropped without being drawn.
                return;
            }

            // Since we have a valid tehnique, render it.
            var renderInfo = new RenderInstance(renderTransform.GetNative(), ri, rn, appearance, rti, rtc);
            
            // Queue it.
            renderState.GetNodes().Add(renderInfo);
            // A state is added once per node, and the duplicates are removed after sorting.
            renderStates.Add(renderState);
        }

        /// <summary>
        /// Sorts the given list of states and removes duplicates from the list.
        /// </summary>
        /// <param name="rs">
        /// The list to sort and remove duplicates from.
        /// </param>
        private void SortStatesAndRemoveDuplicates(List<RenderState> rs)
        {
            // Sorting puts identical references next to each other, so one backward pass removes
            // them; this relies on how RenderState compares.
            rs.Sort();

            // Remove duplicates.  Duplicates are adjacent here.
            RenderState last = null;

            // The loop runs backward so that RemoveAt does not shift the items that are still to
            // be checked.
            for (int i = rs.Count - 1; i >= 0; i--)
            {
                var current = rs[i];

                if (current == last)
                {
                    rs.RemoveAt(i);
                }

                last = current;
            }
        }

        /// <summary>
        /// Begins the camera state update.
        /// </summary>
        private void BeginCameraStateUpdate()
        {
            mCameraNode.VisitLeaves(VisitCameraLeaf);
        }

        /// <summary>
        /// Visits a node whose parent is the camera object.
        /// </summary>
        /// <param name="node">The node that is being visited.</param>
        /// <param name="state">The state for the node.</param>
        private void VisitCameraLeaf(Node node, VisitStateData state)
        {
            // Update the view matrix information.
            foreach (RenderState renderState in mToRender)
            {
                foreach (RenderInstance renderInstance in renderState.Nodes)
                {
                    // The render instance does the magic of performing the math
                    // that must be done to get this matrix set up correctly for
                    // rendering.
                    renderInstance.UpdateView(state.ViewTransform.GetNative());
                }
            }
        }
        
        /// <summary>
        /// Represents a function that is used to capture the entire state of the
        /// visit sequence to double-check that we have the correct set of items
        /// and that duplicates are properly removed.
        /// </summary>
        private void BeginFullRenderStateUpdate()
        {
            // Update all states of all nodes that are descendants of the
            // scene node.
            renderStates.Clear();
            mSceneNode.VisitLeaves(VisitSceneLeaf);

            // Sort the node's render states properly and remove duplicates.
            // We will not cache states that should not be rendered.
            SortStatesAndRemoveDuplicates(renderStates);
            // mToRender now refers to the same list as renderStates, so the next rebuild's Clear
            // also empties the list being drawn until it is filled again.
            mToRender = renderStates;
        }

        /// <summary>
        /// Converts the given array to a normal array or the underlying
        /// array if the segment maps to the entire array.
        /// </summary>
        /// <typeparam name="T">The type array being operated on.</typeparam>
        /// <param name="array">The array segment instance.</param>
        /// <returns>An array representing the segment.</returns>
        private static T[] ToArray<T>(ArraySegment<T> array)
        {
            // The whole array is returned only when the segment spans it from offset 0; otherwise
            // the covered part is copied.
            if (array.Count == array.Array.Length)
            {
                return array.Array;
            }
            else
            {
                var dest = new T[array.Count];
                Array.Copy(array.Array, array.Offset, dest, 0, array.Count);
                return dest;
            }
        }

        /// <summary>
        /// An internal stack state.
        /// </summary>
        private struct StackState
        {
            public readonly NodeChildCollection Children;
            public int Cursor;
            public StackState(NodeChildCollection children)
            {
                Children = children;
                Cursor = 0;
            }
        }
    }
}
