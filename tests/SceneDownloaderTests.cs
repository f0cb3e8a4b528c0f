/*
 * Each test writes a scene package into a fresh temp folder and passes its Scene.Scene.js path as
 * the URL to a SceneDownloader, which fills a new Scene through the library's DownloadManager. The
 * Run helper hooks every progress and failure event, records each event's name and whether all
 * expected files have arrived, and blocks until completion or the first failure, then deletes the
 * package folder. The tests then check the event order, the counts, and the nodes, shared meshes
 * and buffer ranges the downloader built under the scene node. One more test checks that
 * downloaded data reads the same twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GalviRen.Core.Download;
using GalviRen.Core.Download.Asynchronous;
using GalviRen.Core.Graphics.Scene;
using GalviRen.Core.Math;
using Newtonsoft.Json;
using Xunit;

namespace FenriVex.Tests
{
    /// <summary>
    /// SceneDownloader over the library's own download manager, reading scene packages from a
    /// folder under the temp path as the app does for extracted packages.
    /// </summary>
    public class SceneDownloaderTests
    {
        /// <summary>
        /// Actions run at once under one lock, so handlers called from download threads never run
        /// together over the shared lists; Reset does nothing.
        /// </summary>
        private class UiDispatcher : IDownloadDispatcher
        {
            private readonly object mGate = new object();
            public void QueueDispatch(Action action) { RunOnUI(action); }
            public void RunOnUI(Action action) { lock (mGate) action(); }
            public void Reset() { }
        }

        /// <summary>
        /// Byte arrays are written raw and everything else as JSON; the returned path to the scene
        /// file serves as the download URL.
        /// </summary>
        private static string Package(Dictionary<string, object> files)
        {
            string folder = Path.Combine(Path.GetTempPath(), "fenrivex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var file in files)
            {
                string path = Path.Combine(folder, file.Key);
                if (file.Value is byte[] bytes) File.WriteAllBytes(path, bytes);
                else File.WriteAllText(path, JsonConvert.SerializeObject(file.Value));
            }
            return Path.Combine(folder, "Scene.Scene.js");
        }

        /// <summary>
        /// Two appearances, a plain one with diffuse intensity 1 and a textured one using wood.png,
        /// inside a bounding box from (0,0,0) to (2,4,6).
        /// </summary>
        private static object SceneFile(bool binary, params object[] instances)
        {
            return new
            {
                Binary = binary,
                Name = "Test",
                BoundingBox = new float[] { 0, 0, 0, 2, 4, 6 },
                Appearances = new object[]
                {
                    new { Name = "Plain", Color = new float[] { 1, 1, 1, 1 }, DiffuseIntensity = 1 },
                    new { Name = "Wood", Color = new float[] { 1, 1, 1, 1 }, TextureName = "wood.png", ScaleFactor = 1 },
                },
                Instances = instances,
            };
        }

        private class Run
        {
            public Scene Scene = new Scene();
            public Node SceneNode;
            public SceneDownloader Downloader;
            public List<string> Events = new List<string>();
            public List<bool> Complete = new List<bool>();
            public ManualResetEventSlim Done = new ManualResetEventSlim();

            public Run(string url)
            {
                SceneNode = Scene.Nodes.Create();
                Downloader = new SceneDownloader(Scene, SceneNode, new DownloadManager(new AsyncPlatformDownloader(2)), url, new UiDispatcher());
                var d = Downloader;
                // The download is complete once the expected models, normals, coordinates and
                // textures add up to the downloaded ones; in the first test the fifth event brings
                // the downloaded sum up to the expected 4.
                EventHandler progress(string name) => (s, e) =>
                {
                    Events.Add(name);
                    bool complete = d.TotalModels + d.ExpectedNormals + d.ExpectedTextureCoordinates + d.ExpectedTextures
                        == d.DownloadedModels + d.DownloadedNormals + d.DownloadedTextureCoordinates + d.DownloadedTextures;
                    Complete.Add(complete);
                    if (complete) Done.Set();
                };
                // Any failure ends the wait at once.
                EventHandler failed(string name) => (s, e) => { Events.Add(name); Done.Set(); };
                d.SceneDownloaded += progress("scene");
                d.ModelDownloaded += progress("model");
                d.NormalsDownloaded += progress("normals");
                d.TextureCoordinatesDownloaded += progress("coordinates");
                d.TextureDownloaded += progress("texture");
                d.SceneDownloadFailed += failed("scene failed");
                d.ModelDownloadFailed += failed("model failed");
                d.NormalsDownloadFailed += failed("normals failed");
                d.TextureCoordinatesDownloadFailed += failed("coordinates failed");
                d.TextureDownloadFailed += failed("texture failed");
                d.Start();
                Assert.True(Done.Wait(20000));
                // A short pause lets handlers still running finish before the folder they read is
                // deleted.
                Thread.Sleep(200);
                Directory.Delete(Path.GetDirectoryName(url), true);
            }
        }

        [Fact]
        public void BuildsTheSceneWithNormalsTexturesAndCountsToTheEnd()
        {
            float[] triangle = { 0, 0, 0, 1, 0, 0, 0, 1, 0 };
            // Two instances of one part, the second moved 5 along x by the last row of its
            // transform.
            string url = Package(new Dictionary<string, object>
            {
                ["Scene.Scene.js"] = SceneFile(false,
                    new { Id = 1, Name = "Box", ComponentType = 1, Appearance = "Plain" },
                    new { Id = 2, Name = "Box", ComponentType = 1, Appearance = "Plain", Transform = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 5, 0, 0, 1 } }),
                ["Box.Part.js"] = new { Name = "Box", HasNormals = true, Geometry = new object[] { new { Triangles = triangle }, new { Triangles = triangle, Appearance = "Wood" } } },
                ["Box.Normals.js"] = new float[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 2, 0, 0, 2, 0, 0, 2 },
                ["Box.TextureCoordinates.js"] = new float[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1 },
                ["wood.png"] = new byte[] { 1, 2, 3 },
            });

            var run = new Run(url);

            Assert.Equal(5, run.Events.Count);
            Assert.Equal(new[] { "scene", "model", "normals", "coordinates", "texture" }, SortTail(run.Events));
            // Only the last event finds every expected file downloaded.
            Assert.Equal(new[] { false, false, false, false, true }, run.Complete);
            Assert.Equal(1, run.Downloader.TotalModels);
            Assert.Equal(new float[] { 0, 0, 0, 2, 4, 6 }, run.Scene.BoundingBox);
            // The bounding box's y centre is 2, so the scene node moves it to 0 with a y
            // translation of -2.
            Assert.Equal(-2f, ((Transform)run.SceneNode.Get("worldTransform")).GetNative().M42);

            // One part downloaded once, drawn at both instances, each geometry with its own
            // range of the normals; only the textured geometry takes coordinates and image.
            Assert.Equal(2, run.SceneNode.Children.Count);
            Node second = run.SceneNode.Children[1];
            Assert.Equal(5f, second.Transform.GetNative().M41);
            Node plain = second.Children[0], wood = second.Children[1];
            // The two instances share the same mesh object, not copies.
            Assert.Same(run.SceneNode.Children[0].Children[1].Mesh, wood.Mesh);
            Assert.Equal(0, plain.MeshNormals.Value.Offset);
            Assert.Equal(9, wood.MeshNormals.Value.Offset);
            Assert.Equal(9, wood.MeshNormals.Value.Count);
            Assert.Null(plain.TextureCoordinates);
            Assert.Equal(6, wood.TextureCoordinates.Value.Offset);
            Assert.Equal(new byte[] { 1, 2, 3 }, wood.TextureImage.GetNative());
            // The plain appearance's diffuse intensity may sit on the geometry node or on its
            // instance.
            Assert.Equal(1f, plain.DiffuseIntensity ?? second.DiffuseIntensity);
        }

        /// <summary>
        /// Expects exactly five events; positions 2 to 4 are put in a fixed order, e.g. scene,
        /// model, texture, normals, coordinates becomes scene, model, normals, coordinates,
        /// texture.
        /// </summary>
        private static string[] SortTail(List<string> events)
        {
            // The scene and the part come first; the files the part asked for may arrive in any order.
            var tail = events.GetRange(2, 3);
            tail.Sort((a, b) => Array.IndexOf(new[] { "normals", "coordinates", "texture" }, a) - Array.IndexOf(new[] { "normals", "coordinates", "texture" }, b));
            var all = events.GetRange(0, 2);
            all.AddRange(tail);
            return all.ToArray();
        }

        [Fact]
        public void DownloadedDataReadsAgainAsTextOrBytes()
        {
            var data = new MemoryStreamDownloadData(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("[1, 2]")));

            // Reading the text twice gives the same result, so one read does not use up the data.
            Assert.Equal("[1, 2]", data.AsString());
            Assert.Equal("[1, 2]", data.AsString());
            // "[1, 2]" is six bytes.
            Assert.Equal(6, data.AsBlob().Length);
        }

        [Theory]
        [InlineData("Box.Part.js", 9, "model failed")]
        [InlineData("Box.Normals.js", 9, "normals failed")]
        // Normals too few for the part's vertices.
        [InlineData("", 3, "normals failed")]
        public void AMissingOrShortFileRaisesItsFailure(string missing, int normals, string expected)
        {
            var files = new Dictionary<string, object>
            {
                ["Scene.Scene.js"] = SceneFile(false, new { Id = 1, Name = "Box", ComponentType = 1, Appearance = "Plain" }),
                ["Box.Part.js"] = new { Name = "Box", HasNormals = true, Geometry = new object[] { new { Triangles = new float[9] } } },
                ["Box.Normals.js"] = new float[normals],
            };
            // Removing the empty key removes nothing, so the case with 3 normals keeps every file:
            // 3 floats cover one vertex of the triangle's three.
            files.Remove(missing);

            var run = new Run(Package(files));

            // The failure must be the last event recorded.
            Assert.Equal(expected, run.Events[run.Events.Count - 1]);
        }
    }
}
