/*
 * Exercises the scene graph library through xUnit: structural version counters on scene and camera
 * nodes, scene ownership of nodes, write-once mesh values, inherited values during leaf traversal,
 * and zoom-to-fit scaling. Each test builds its own Scene or StandardSceneSetup, so no state is
 * shared between tests.
 */
using System;
using System.Collections.Generic;
using GalviRen.Core.Graphics.Scene;
using GalviRen.Core.Math;
using GalviRen.Utility.Scene;
using Xunit;

namespace FenriVex.Tests
{
    /// <summary>
    /// The scene graph rules the renderer rests on: structural versions, scene membership, the
    /// values applied once, and what a leaf inherits.
    /// </summary>
    public class SceneGraphTests
    {
        [Fact]
        public void TurningTheViewChangesOnlyTheCameraWhileAPartChangesTheScene()
        {
            var setup = new StandardSceneSetup();
            int scene = setup.SceneNode.StructuralVersion;
            int camera = setup.CameraNode.StructuralVersion;

            // Changing the view transform on the rotation node must raise the camera's structural
            // version while leaving the scene's version unchanged.
            setup.RotationNode.Set("viewTransform", Transform.RotateScreenX(setup.RotationTransform, 0.3f));
            Assert.Equal(scene, setup.SceneNode.StructuralVersion);
            Assert.True(setup.CameraNode.StructuralVersion > camera);

            camera = setup.CameraNode.StructuralVersion;
            // Adding a new child under SceneNode raises the scene's version, and that new value
            // becomes the baseline for the next check.
            Node part = setup.Scene.Nodes.Create();
            setup.SceneNode.Children.Add(part);
            int added = setup.SceneNode.StructuralVersion;
            Assert.True(added > scene);

            Node geometry = setup.Scene.Nodes.Create();
            part.Children.Add(geometry);
            // Assigning normals to a grandchild must still raise SceneNode's version, so changes
            // two levels down propagate upward, while the camera's version stays where it was.
            geometry.MeshNormals = new ArraySegment<float>(new float[9]);
            Assert.True(setup.SceneNode.StructuralVersion > added);
            Assert.Equal(camera, setup.CameraNode.StructuralVersion);
        }

        [Fact]
        public void NodesOfAnotherSceneAndValuesAppliedTwiceAreRefused()
        {
            var first = new Scene();
            var second = new Scene();
            Node node = first.Nodes.Create();

            // Ownership is checked in both directions: adding a foreign child to a node, and
            // adding a node to another scene's node collection.
            Assert.Contains("different scene", Assert.ThrowsAny<Exception>(() => node.Children.Add(second.Nodes.Create())).Message);
            Assert.Contains("different scene", Assert.ThrowsAny<Exception>(() => second.Nodes.Add(node)).Message);

            node.MeshNormals = new ArraySegment<float>(new float[3]);
            // Normals can be assigned only once; a second assignment of the same length is still
            // refused.
            Assert.Contains("already has normals", Assert.ThrowsAny<Exception>(() => node.MeshNormals = new ArraySegment<float>(new float[3])).Message);
            node.TextureCoordinates = new ArraySegment<float>(new float[2]);
            Assert.Contains("already has texture coordinates", Assert.ThrowsAny<Exception>(() => node.TextureCoordinates = new ArraySegment<float>(new float[2])).Message);
        }

        [Fact]
        public void LeavesInheritValuesAndCombineTransformsFromTheRoot()
        {
            var scene = new Scene();
            Node root = scene.Nodes.Create();
            // The root gives red, intensity 0.5 and an x translation of 1; inner overrides the
            // intensity with 0.9, scales by 2 and adds a view transform.
            root.UniformColor = new ArraySegment<float>(new float[] { 1, 0, 0, 1 });
            root.DiffuseIntensity = 0.5f;
            root.Transform = Transform.Translate(null, 1, 0, 0);
            Node inner = scene.Nodes.Create();
            inner.DiffuseIntensity = 0.9f;
            inner.Transform = Transform.Scale(null, 2);
            inner.Set("viewTransform", Transform.Translate(null, 0, 0, -3));
            root.Children.Add(inner);
            Node leafA = scene.Nodes.Create();
            Node leafB = scene.Nodes.Create();
            leafB.UniformColor = new ArraySegment<float>(new float[] { 0, 0, 1, 1 });
            inner.Children.Add(leafA);
            inner.Children.Add(leafB);

            var visited = new List<KeyValuePair<Node, VisitStateData>>();
            // Only leaves reach the callback, in the order they were added, so root and inner
            // never appear.
            root.VisitLeaves((node, state) => visited.Add(new KeyValuePair<Node, VisitStateData>(node, state)));

            Assert.Equal(new[] { leafA, leafB }, visited.ConvertAll(v => v.Key));
            VisitStateData a = visited[0].Value, b = visited[1].Value;
            Assert.Equal(1f, a.UniformColor.Value.Array[0]);
            // leafA sets nothing itself, so it takes 0.9 from inner, the nearest ancestor, and red
            // from root.
            Assert.Equal(0.9f, a.DiffuseIntensity);
            Assert.Equal(1f, b.UniformColor.Value.Array[2]);
            // The parent's transform first, then the child's: the translation is scaled.
            Assert.Equal(2f, a.ModelTransform.GetNative().M41);
            // The view translation of -3 on z is read from the fourth row of the native matrix,
            // like the model translation above.
            Assert.Equal(-3f, a.ViewTransform.GetNative().M43);
        }

        [Fact]
        public void InitialScaleFitsTheBoundingBox()
        {
            var setup = new StandardSceneSetup();
            setup.ZoomToFit();
            Assert.Equal(1f, setup.Scale);

            setup.Scene.BoundingBox = new float[] { -3, -4, 0, 3, 4, 0 };
            setup.ZoomToFit();
            // After a box spanning 6 by 8 by 0, the expected scale is compared to five decimal
            // places.
            Assert.Equal(0.05f, setup.Scale, 5);
        }
    }
}
