using OpenTK;
using OpenTK.Graphics.ES20;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
    /// <summary>
    /// A node that can be rendered in the scene.  The node describes the
    /// implementation holders too that can be used to store local information
    /// for the node in the rendering pipeline.
    /// </summary>
    internal class RenderInstance
    {
        /// <summary>
        /// Gets the transform that describes where the model lives in 3d space.
        /// </summary>
        private Matrix4 ModelTransform;
        
        /// <summary>
        /// Gets the model-view transform that is used to render the model
        /// when the view is apparent.
        /// </summary>
        public Matrix4 ModelViewTransform;

        /// <summary>
        /// The model that is to be rendered.
        /// </summary>
        public readonly RenderMesh RenderMesh;

        /// <summary>
        /// The model normals that are to be rendered.
        /// </summary>
        public readonly RenderNormals RenderNormals;

        /// <summary>
        /// The appearance of the render node.
        /// </summary>
        public readonly RenderAppearance RenderAppearance;

        /// <summary>
        /// The texture that is rendered onto the model.
        /// </summary>
        public readonly RenderTextureImage RenderTex0Image;

        /// <summary>
        /// The texture coordinates to be used.
        /// </summary>
        public readonly RenderTextureCoordinates RenderTex0Coord;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RenderInstance"/>
        /// class.
        /// </summary>
        /// <param name="modelTransform">
        /// The transform that describes where the model lives in 3d space.
        /// </param>
        /// <param name="mesh">
        /// The model that is to be rendered.
        /// </param>
        /// <param name="normals">
        /// The normals of the model.
        /// </param>
        /// <param name="appearance">
        /// The object that describes the appearance of the object.
        /// </param>
        /// <param name="tex0Image">
        /// The texture that is rendered onto the model.
        /// </param>
        /// <param name="tex0Coord">
        /// The texture coordinates to be used to render.
        /// </param>
        public RenderInstance(Matrix4 modelTransform, RenderMesh mesh, RenderNormals normals, RenderAppearance appearance, RenderTextureImage tex0Image, RenderTextureCoordinates tex0Coord)
        {
            // The model transform is kept so the model-view transform can be rebuilt each time the
            // camera changes.
            ModelTransform = modelTransform;
            RenderMesh = mesh;
            RenderNormals = normals;
            RenderAppearance = appearance;
            RenderTex0Coord = tex0Coord;
            RenderTex0Image = tex0Image;
        }

        /// <summary>
        /// Renders the node.
        /// </summary>
        public void Render()
        {
            // Indexed meshes are drawn by element, others as plain arrays.
            if (RenderMesh.IsIndexed)
            {
                // Indexed meshes are drawn with 16-bit indices, so an indexed mesh can address at
                // most 65536 vertices.
                GL.DrawElements(RenderMesh.Type, RenderMesh.Count, All.UnsignedShort, System.IntPtr.Zero);
            }
            else
            {
                GL.DrawArrays(RenderMesh.Type, 0, RenderMesh.Count);
            }
        }

        /// <summary>
        /// Updates the model-view transform of the node so that it can be
        /// rendered in its correct place in 3d space.
        /// </summary>
        /// <param name="viewTransform">
        /// The view transform that is being employed for the current view
        /// of the model.
        /// </param>
        internal void UpdateView(Matrix4 viewTransform)
        {
            // Update the model-view transform.
            Matrix4.Mult(ref ModelTransform, ref viewTransform, out ModelViewTransform);
        }

        /// <summary>
        /// Cleans the node from the rendering engine.
        /// </summary>
        public void Clean()
        {
            // Texture image, texture coordinates and normals may be null and are skipped; the
            // appearance holds no GL resources.
            if (RenderTex0Image != null)
            {
                RenderTex0Image.Clean();
            }

            if (RenderTex0Coord != null)
            {
                RenderTex0Coord.Clean();
            }

            if (RenderNormals != null)
            {
                RenderNormals.Clean();
            }

            if (RenderMesh != null)
            {
                RenderMesh.Clean();
            }
        }
    }
}
