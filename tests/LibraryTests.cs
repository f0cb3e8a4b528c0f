/*
 * Builds library objects directly and checks what callers rely on: a view state restored into
 * another setup, the fixed cycle of standard views, animations run by frames the test raises
 * itself, binary readers fed by BinaryFiles streams, the package download's error event, scene
 * JSON, and transform and math helpers. The Timer class lets one test decide exactly when frames
 * happen, and ContentServer provides a real HTTP 404 for the download test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalviRen.Core.Download.Data;
using GalviRen.Core.Download.Serialization.Binary;
using GalviRen.Core.Download.Serialization.Json;
using GalviRen.Core.Graphics.Rendering.Platform.ES2;
using GalviRen.Core.Graphics.Scene;
using GalviRen.Core.Math;
using GalviRen.Utility.Element;
using GalviRen.Utility.Scene;
using Xunit;

namespace FenriVex.Tests
{
    /// <summary>
    /// Library jobs called as a caller calls them: view state, standard views, animations,
    /// readers, JSON, transforms, and the scene graph rules the renderer rests on.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void ViewStateRoundTripsThroughAnotherSetup()
        {
            var setup = new StandardSceneSetup();
            setup.Scale = 2.5f;
            setup.RotationTransform = Transform.RotateScreenY(setup.RotationTransform, 0.7f);
            // The whole view, scale, rotation and translation, is carried as one string.
            string state = setup.GetViewState();

            var other = new StandardSceneSetup();
            other.RestoreViewState(state);

            Assert.Equal(2.5f, other.Scale);
            Assert.Equal(setup.RotationTransform.GetValues(), other.RotationTransform.GetValues());
            Assert.Equal(setup.TranslationTransform.GetValues(), other.TranslationTransform.GetValues());
            // Restoring rebuilds the scale node's view transform too, not just the Scale value.
            Assert.Equal(Transform.Scale(null, 2.5f).GetValues(), ((Transform)other.ScaleNode.Get("viewTransform")).GetValues());
        }

        [Fact]
        public void StandardOrientationsCycleFromTheChosenView()
        {
            var orientations = new StandardOrientations();
            // Before any rotation is chosen there is no transform.
            Assert.Null(orientations.GetCurrentTransform());

            orientations.SetNextRotation(ViewRotation.ISO);
            var seen = new List<ViewRotation>();
            Transform front = null;
            // Each call moves to the next view and reports it, so the eighth call wraps back to
            // ISO.
            for (int i = 0; i < 8; i++)
            {
                Transform t = orientations.GetCurrentTransform();
                Assert.NotNull(t);
                seen.Add(orientations.CurrentRotation);
                if (orientations.CurrentRotation == ViewRotation.FRONT) front = t;
            }

            Assert.Equal(new[] { ViewRotation.ISO, ViewRotation.TOP, ViewRotation.BOTTOM, ViewRotation.FRONT, ViewRotation.RIGHT, ViewRotation.BACK, ViewRotation.LEFT, ViewRotation.ISO }, seen);
            // The front view is the identity transform.
            Assert.Equal(Transform.Identity().GetValues(), front.GetValues());
        }

        /// <summary>
        /// One object serves as both the engine's timer and its viewport; Frame raises RenderFrame
        /// by hand, and the ratio 0.6 is 480 / 800.
        /// </summary>
        private class Timer : IAnimationTimer, IViewportManager
        {
            public event Action<int> RenderFrame;
            public void Start(bool once) { }
            public void Stop() { }
            public void Frame(int time) { RenderFrame(time); }
            public int ViewportWidth { get { return 480; } }
            public int ViewportHeight { get { return 800; } }
            public float ViewportRatio { get { return 0.6f; } }
        }

        [Fact]
        public void AnimationRunsEachRenderedFrameUntilStopped()
        {
            var timer = new Timer();
            var engine = new Engine(timer, timer);
            var frames = new List<int>();

            // The animation records every value it is given per frame.
            var animation = engine.AnimationManager.Add(frames.Add).Start();
            timer.Frame(Environment.TickCount);
            timer.Frame(Environment.TickCount);
            Assert.Equal(2, frames.Count);
            // Each frame passes raw TickCount, yet the animation must see a value from 0 to 5000,
            // not the tick count itself.
            Assert.All(frames, t => Assert.InRange(t, 0, 5000));

            animation.Stop();
            timer.Frame(Environment.TickCount);
            Assert.Equal(2, frames.Count);
            // Stopping also clears the started state, and later frames are not delivered.
            Assert.False(animation.IsStarted());
        }

        [Fact]
        public void PartGeometryReaderReadsGeometriesAndAppearances()
        {
            // Flags 1, fallback appearance 0, and two triangles whose appearance indexes are 1 and
            // 0 into the names Red and Blue.
            byte[] data = BinaryFiles.Part(1, 0, new[] { new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, new float[] { 1, 1, 1, 2, 1, 1, 1, 2, 1 } }, new[] { 1, 0 }, new[] { "Red", "Blue" });
            ComponentData part = new PartGeometryReader(new MemoryStream(data)).Read();

            Assert.True(part.HasNormals);
            // No appearance of its own (index 0): the instance's applies.
            Assert.Null(part.Appearance);
            Assert.Equal(2, part.Geometry.Count);
            Assert.Equal("Red", part.Geometry[0].Appearance);
            // Index 1 gives the first name, Red, and index 0 gives none.
            Assert.Null(part.Geometry[1].Appearance);
            // Index 3 is the x of the second geometry's second vertex, 2.
            Assert.Equal(2f, part.Geometry[1].Triangles[3]);
        }

        public static IEnumerable<object[]> BadStreams()
        {
            // A wrong type, a wrong format, a negative count, a count beyond the stream, and a
            // stream cut short, each for the reader that must refuse it.
            yield return new object[] { "part", BinaryFiles.Floats(BinaryFiles.NormalsType, new float[3]) };
            // A format of 2 instead of 1.
            yield return new object[] { "part", BinaryFiles.Write(BinaryFiles.PartType, w => { }, 2) };
            // Flags, fallback, then a geometry count of -1.
            yield return new object[] { "part", BinaryFiles.Write(BinaryFiles.PartType, w => { w.Write(0); w.Write(1); w.Write(-1); }) };
            // One geometry that claims 1000 floats but provides none.
            yield return new object[] { "part", BinaryFiles.Write(BinaryFiles.PartType, w => { w.Write(0); w.Write(1); w.Write(1); w.Write(1000); w.Write(0); w.Write(0); }) };
            yield return new object[] { "normals", BinaryFiles.Floats(BinaryFiles.TextureCoordinatesType, new float[3]) };
            yield return new object[] { "normals", BinaryFiles.Write(BinaryFiles.NormalsType, w => { w.Write(-3); }) };
            yield return new object[] { "coordinates", BinaryFiles.Floats(BinaryFiles.NormalsType, new float[2]) };
            yield return new object[] { "coordinates", BinaryFiles.Write(BinaryFiles.TextureCoordinatesType, w => { w.Write(int.MaxValue); }) };
            // Two bytes, shorter than the header.
            yield return new object[] { "coordinates", new byte[] { 1, 2 } };
        }

        [Theory]
        [MemberData(nameof(BadStreams))]
        public void ReadersRefuseBadStreams(string reader, byte[] data)
        {
            var stream = new MemoryStream(data);
            Exception error = Assert.ThrowsAny<Exception>(() =>
            {
                if (reader == "part") new PartGeometryReader(stream).Read();
                else if (reader == "normals") new PartNormalsReader(stream).Read();
                else new PartTextureCoordinatesReader(stream).Read();
            });
            // Each reader's message starts with its own prefix.
            Assert.StartsWith(reader == "part" ? "Could not read geometry" : reader == "normals" ? "Could not read normals" : "Could not read tex coords", error.Message);
        }

        [Fact]
        public void APackageLinkThatAnswers404RaisesDownloadedWithAnError()
        {
            // The served folder does not exist, so every request is answered 404.
            using (var server = new ContentServer(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))))
            {
                var utility = new Drive3DUtility();
                var downloaded = new ManualResetEventSlim();
                Drive3DFileDownloadCompleteEventArgs args = null;
                utility.Drive3DFileDownloaded += (s, e) => { args = e; downloaded.Set(); };
                // The download runs in the background; the handler stores the event and sets the
                // signal.
                utility.GetDrive3DStreamAsync(server.Url("Tower.drive3d"));

                Assert.True(downloaded.Wait(20000));
                Assert.True(args.IsError);
                // A failed download raises the event with an error and no result.
                Assert.Null(args.Result);
            }
        }

        [Fact]
        public void JsonReadsTheSceneFormat()
        {
            SceneFile scene = Json.ParseSceneFile("{\"Binary\":true,\"Name\":\"S\",\"BoundingBox\":[0,0,0,1,1,1],\"Appearances\":[{\"Name\":\"A\",\"Color\":[1,0,0,1],\"TextureName\":\"t.png\"}],\"Instances\":[{\"Id\":1,\"Name\":\"P\",\"ComponentType\":1,\"Transform\":[1,0,0,0,0,1,0,0,0,0,1,0,5,6,7,1]}]}");
            Assert.True(scene.Binary);
            Assert.Equal("t.png", scene.Appearances[0].TextureName);
            Assert.Equal(ComponentType.Part, scene.Instances[0].ComponentType);
            // The sixteen transform values fill the matrix row by row, so 5, 6, 7 land in M41,
            // M42, M43.
            Assert.Equal(7f, Transform.ToTransform(scene.Instances[0].Transform).GetNative().M43);

            Assert.Equal(new[] { 1f, 2.5f }, Json.ParseFloatBuffer("[1, 2.5]").ToArray());
            // Truncated JSON must throw.
            Assert.ThrowsAny<Exception>(() => Json.ParseComponentData("{\"Geometry\": ["));
        }

        [Fact]
        public void TransformsCombineInOrderAndMathHelpersHold()
        {
            float[] values = Enumerable.Range(1, 16).Select(i => (float)i).ToArray();
            // With null as the target, ApplyValues returns a transform holding the given values
            // unchanged.
            Assert.Equal(values, Transform.ApplyValues(null, values).GetValues());

            // Scale, then translate: the translation is not scaled.
            Transform t = Transform.Multiply(null, Transform.Scale(null, 2), Transform.Translate(null, 1, 0, 0));
            // OpenTK transforms a row vector by the matrix.
            var p = OpenTK.Vector4.Transform(new OpenTK.Vector4(1, 0, 0, 1), t.GetNative());
            // The point (1,0,0) is scaled to 2, then moved by 1, giving x = 3.
            Assert.Equal(3f, p.X);
            // Translate premultiplies: an existing scale then applies to the translation.
            Transform s = Transform.Translate(Transform.Scale(null, 2), 1, 0, 0);
            // The translation of 1 is scaled by 2, so M41 is 2.
            Assert.Equal(2f, s.GetNative().M41);

            var normal = new float[3];
            // The triangle (0,0,0), (1,0,0), (0,1,0) winds counter-clockwise in the xy plane, so
            // its normal points along +z.
            Math3D.ComputeNormal(normal, 0, new float[] { 0, 0, 0 }, 0, new float[] { 1, 0, 0 }, 0, new float[] { 0, 1, 0 }, 0, null, 0);
            Assert.Equal(new[] { 0f, 0f, 1f }, normal);
            // The centre lies halfway between min (0,2,-4) and max (4,6,0), at (2,4,-2).
            Assert.Equal(new[] { 2f, 4f, -2f }, Math3D.GetCenterOfBoundingBox(new float[] { 0, 2, -4 }, 0, new float[] { 4, 6, 0 }, 0));
        }
    }
}
