/*
 * Drives the whole app from outside: each fact scripts the host process through HostSession.Run,
 * then checks the text it printed and PNG snapshots judged by counting pixels that differ from
 * each row's background. The constructor copies the sample Tower's Data files into a fresh temp
 * content folder, zips that copy into Tower.drive3d beside it, and starts a ContentServer on the
 * folder. Dispose closes the server, removes the host's home and deletes the content folder. xUnit
 * builds a new instance for each fact, so every fact gets its own folder, server and request
 * count. User models are seeded under Personal/DWContent before a launch, and snapshots are
 * written into the host's home, so they are deleted with it.
 */
using System;
using System.IO;
using System.IO.Compression;
using SkiaSharp;
using Xunit;

namespace FenriVex.Tests
{
    /// <summary>
    /// The app's jobs from its start: the host program plays the phone, a content server on the
    /// loopback serves the bundled Tower as a scene and as a .drive3d package.
    /// </summary>
    public class AppTests : IDisposable
    {
        private readonly HostSession mHost = new HostSession();
        /// <summary>
        /// A GUID in the name keeps this instance's content folder apart from every other
        /// instance's.
        /// </summary>
        private readonly string mContent = Path.Combine(Path.GetTempPath(), "fenrivex-content-" + Guid.NewGuid().ToString("N"));
        private readonly ContentServer mServer;
        /// <summary>
        /// Its Data folder is what gets served and copied into user models, and its Img.PNG becomes
        /// a user model's list image.
        /// </summary>
        private readonly string mSample = Path.Combine(AppContext.BaseDirectory, "Assets", "Models", "Tower");

        public AppTests()
        {
            // The Tower copy must exist before the zip is built from it; CreateFromDirectory puts
            // the Data files at the package root, with no folder above them.
            CopyFolder(Path.Combine(mSample, "Data"), Path.Combine(mContent, "Tower"));
            ZipFile.CreateFromDirectory(Path.Combine(mContent, "Tower"), Path.Combine(mContent, "Tower.drive3d"));
            // The server starts only after both the folder and the package are in place, so its
            // first request already finds them.
            mServer = new ContentServer(mContent);
        }

        public void Dispose()
        {
            mServer.Dispose();
            mHost.Dispose();
            // The recursive delete comes last, after the server and the host that read these files
            // are shut down.
            Directory.Delete(mContent, true);
        }

        /// <summary>
        /// Copies only the top-level files, not subfolders; File.Copy throws on an existing target,
        /// so each destination must be new.
        /// </summary>
        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        /// <summary>
        /// Lays out a user model the way the list reads it: a DWContent/&lt;name&gt; folder under
        /// Personal, holding a Data folder with the scene files and Img.png beside it; returns that
        /// model folder.
        /// </summary>
        private string UserModel(string name)
        {
            string folder = Path.Combine(mHost.Personal, "DWContent", name);
            CopyFolder(Path.Combine(mSample, "Data"), Path.Combine(folder, "Data"));
            // The sample's Img.PNG is copied under the lowercase name Img.png.
            File.Copy(Path.Combine(mSample, "Img.PNG"), Path.Combine(folder, "Img.png"));
            return folder;
        }

        private string Snapshot(string name)
        {
            return Path.Combine(mHost.Home, name + ".png");
        }

        /// <summary>
        /// The pixels that differ from the background, which is the same across each row.
        /// </summary>
        private static int ModelPixels(string png, out int left, out int right)
        {
            using (var bitmap = SKBitmap.Decode(png))
            {
                int count = 0;
                // Left starts past the last column and right before the first, so a blank image
                // returns 0 with left > right, e.g. left 480 and right -1 for a 480-wide image.
                left = bitmap.Width;
                right = -1;
                for (int y = 0; y < bitmap.Height; y++)
                {
                    // The background is read from column 0 of every row, so a shade that changes
                    // from row to row still counts as background.
                    SKColor background = bitmap.GetPixel(0, y);
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        SKColor c = bitmap.GetPixel(x, y);
                        // The summed RGB difference must exceed 12: a pixel at (45,44,63) on a
                        // (40,40,60) background differs by 12 and is not counted, while (45,45,63)
                        // differs by 13 and is.
                        if (Math.Abs(c.Red - background.Red) + Math.Abs(c.Green - background.Green) + Math.Abs(c.Blue - background.Blue) > 12)
                        {
                            count++;
                            left = Math.Min(left, x);
                            right = Math.Max(right, x);
                        }
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// For callers that need only the count, not the horizontal bounds.
        /// </summary>
        private static int ModelPixels(string png)
        {
            int left, right;
            return ModelPixels(png, out left, out right);
        }

        /// <summary>
        /// Decodes the whole file just to read one pixel.
        /// </summary>
        private static SKColor Pixel(string png, int x, int y)
        {
            using (var bitmap = SKBitmap.Decode(png))
                return bitmap.GetPixel(x, y);
        }

        [Fact]
        public void LaunchShowsYourModelsThenTheSamples()
        {
            UserModel("Mine");
            // A model folder without its image is listed without one.
            File.Delete(Path.Combine(UserModel("Partial"), "Img.png"));

            // Removing carriage returns lets the \n in the patterns below match on any host.
            string screen = mHost.Run("launch", "wait", "screen").Replace("\r", "");

            Assert.Contains("activity: FenriVex.ModelListActivity", screen);
            // The two user rows may appear in either order, so Mine and Partial are each matched
            // as row 1 or row 2; the list reports a 64x64 image for a model that has one.
            Assert.Matches(@"row [12]: Mine \[image 64x64\]\n", screen);
            Assert.Matches(@"row [12]: Partial\n", screen);
            Assert.Contains("row 0: Your Models\n", screen);
            // After the two user rows come the Get more content row, the Sample models header and
            // the Tower sample with its image.
            Assert.Contains("row 3: Get more content...\nrow 4: Sample models\nrow 5: Tower [image 64x64]", screen);
        }

        [Fact]
        public void ASampleOpensFittedAndDrawnOverTheBackground()
        {
            string png = Snapshot("sample");
            // With no user models the rows are header 0, Get more content 1, Sample models 2 and
            // Tower 3, so "tap 3" opens the sample; the wait gives it time to load.
            string screen = mHost.Run("launch", "wait", "tap 3", "wait 3000", "screen", "snapshot " + png);

            Assert.Contains("activity: FenriVex.MainActivity", screen);
            Assert.Contains("view downloadPanel invisible", screen);
            int left, right;
            int pixels = ModelPixels(png, out left, out right);
            // The view is 480x800, so the model must cover between 19200 and 192000 of its 384000
            // pixels.
            Assert.InRange(pixels, 480 * 800 / 20, 480 * 800 / 2);
            // Neither edge column may hold a model pixel, so the fitted model leaves a margin on
            // both sides.
            Assert.True(left > 0 && right < 479, "the fitted model stays inside the view");
            SKColor corner = Pixel(png, 0, 0);
            // A plain white clear at the top-left corner would fail this check.
            Assert.NotEqual(SKColors.White, corner);
        }

        [Fact]
        public void ADragTurnsAPinchScalesAndADoubleTapFitsAgain()
        {
            string before = Snapshot("before"), turned = Snapshot("turned"), pinched = Snapshot("pinched"), fitted = Snapshot("fitted");
            // One host run takes four snapshots in turn: loaded, after a horizontal drag, after a
            // pinch, and after a double tap in the middle of the view.
            mHost.Run("launch", "wait", "tap 3", "wait 3000", "snapshot " + before,
                "drag 100 400 300 400", "wait 500", "snapshot " + turned,
                "pinch 200 300", "wait 500", "snapshot " + pinched,
                "wait 300", "doubletap 240 400", "wait 500", "snapshot " + fitted);

            // A byte comparison of the PNG files: any visible change counts as a turn.
            Assert.NotEqual(File.ReadAllBytes(before), File.ReadAllBytes(turned));
            // The pinch must grow the covered area by more than half, e.g. 20000 turned pixels
            // need more than 30000 pinched.
            Assert.True(ModelPixels(pinched) > ModelPixels(turned) * 1.5);
            // The double tap must give back exactly the pixel count of the turned snapshot, taken
            // before the pinch.
            Assert.Equal(ModelPixels(turned), ModelPixels(fitted));
        }

        [Fact]
        public void ASceneLinkDownloadsOverHttpAndSaveListsItUnderYourModels()
        {
            string png = Snapshot("saved");
            // The link opens the viewer directly; the script saves, opens the menu again, goes to
            // the Models list, taps row 1 (the saved Tower, the only user model) and opens the
            // menu once more.
            string screen = mHost.Run("view drive3d:" + mServer.Url("Tower/Scene.Scene.js"), "wait 3000", "screen",
                "menu", "menu Save", "menu", "menu Models", "wait", "screen", "tap 1", "wait 3000", "snapshot " + png, "menu");

            Assert.Contains("view downloadPanel invisible", screen);
            // Save is enabled in the first menu and disabled in a later one, after saving.
            int save = screen.IndexOf("menu: Save (enabled)");
            Assert.True(save >= 0);
            Assert.True(screen.IndexOf("menu: Save (disabled)", save) > save);
            string folder = Path.Combine(mHost.Personal, "DWContent", "Tower");
            // The saved roof part must match the served file byte for byte, read as text.
            Assert.Equal(File.ReadAllText(Path.Combine(mContent, "Tower", "Roof.Part.js")), File.ReadAllText(Path.Combine(folder, "Data", "Roof.Part.js")));
            // The saved list image is 120x200, so it needs more than 1200 model pixels.
            Assert.True(ModelPixels(Path.Combine(folder, "Img.png")) > 120 * 200 / 20);
            // Only the text from the last screen command on is checked, where the Models list must
            // be showing.
            Assert.Contains("activity: FenriVex.ModelListActivity", screen.Substring(screen.LastIndexOf("> screen")));
            Assert.Contains("row 1: Tower [image 120x200]", screen);

            // Opened from the saved folder: drawn with no new request, and not savable again.
            Assert.True(ModelPixels(png) > 480 * 800 / 20);
            // The count stays at the requests made by the first download; opening the saved folder
            // adds none.
            Assert.Equal(5, mServer.Requests);
            Assert.Contains("menu: Save (disabled)", screen.Substring(screen.LastIndexOf("> menu")));
        }

        [Fact]
        public void AFailedDownloadShowsTheDialogAndOkResetsTheView()
        {
            // The Missing folder does not exist, so the server answers the scene request with 404;
            // "ok" dismisses the dialog.
            string screen = mHost.Run("view drive3d:" + mServer.Url("Missing/Scene.Scene.js"), "wait 2000", "screen", "ok", "wait 500", "screen");

            int dialog = screen.IndexOf("dialog: QuadeFen 3D: The model failed to download, please try again. [OK]");
            Assert.True(dialog > 0);
            // Everything printed from the last screen command on, after the dialog was dismissed.
            string after = screen.Substring(screen.LastIndexOf("> screen"));
            Assert.DoesNotContain("dialog:", after);
            Assert.Contains("view downloadPanel invisible", after);
        }

        [Fact]
        public void APackageOverHttpIsExtractedDrawnAndSaved()
        {
            string png = Snapshot("package");
            // The package link needs extra wait time for download and extraction before the
            // snapshot.
            string screen = mHost.Run("view drive3d:" + mServer.Url("Tower.drive3d"), "wait 4000", "snapshot " + png, "menu", "menu Save", "wait 500");

            Assert.True(ModelPixels(png) > 480 * 800 / 20);
            Assert.Contains("menu: Save (enabled)", screen);
            string folder = Path.Combine(mHost.Personal, "DWContent", "Tower");
            // Saving a package writes the extracted scene under Data and writes a list image
            // beside it.
            Assert.True(File.Exists(Path.Combine(folder, "Data", "Scene.Scene.js")));
            Assert.True(File.Exists(Path.Combine(folder, "Img.png")));
        }

        [Fact]
        public void ALocalPackageFileOpens()
        {
            string png = Snapshot("local");
            mHost.Run("view file://" + Path.Combine(mContent, "Tower.drive3d"), "wait 4000", "snapshot " + png);

            Assert.True(ModelPixels(png) > 480 * 800 / 20);
            // No request reaches the server, so the package was read from disk.
            Assert.Equal(0, mServer.Requests);
        }

        [Fact]
        public void DeleteRemovesAUserModelAndItsRow()
        {
            string folder = UserModel("Mine");

            // Mine is the only user model, so it is row 1; the long press opens a menu with
            // Delete.
            string screen = mHost.Run("launch", "wait", "longpress 1", "choose Delete", "screen");

            Assert.False(Directory.Exists(folder));
            Assert.DoesNotContain("Mine", screen.Substring(screen.LastIndexOf("> screen")));
        }

        [Fact]
        public void GetMoreContentShowsThePageAndItsLinkOpensTheViewer()
        {
            // One of the page's own links, served on the port it names.
            const string link = "drive3d:http://localhost:8000/Tower/Scene.Scene.js";
            string png = Snapshot("linked");
            string screen;
            // The page's link names port 8000, so this server binds that port rather than a free
            // one.
            using (var server = new ContentServer(mContent, 8000))
            {
                // Row 1 of an empty list is Get more content; "link" follows the page's link from
                // inside the web view.
                screen = mHost.Run("launch", "wait", "tap 1", "wait", "screen", "link " + link, "wait 3000", "screen", "snapshot " + png);
                // Checked inside the using block, before the server is closed.
                Assert.Equal(5, server.Requests);
            }

            // The page comes from the app's bundled assets, not from the server.
            Assert.Contains("webview: file:///android_asset/HTML/default.htm", screen);
            Assert.Contains("link: " + link, screen);
            Assert.Contains("activity: FenriVex.MainActivity", screen.Substring(screen.LastIndexOf("> screen")));
            Assert.True(ModelPixels(png) > 480 * 800 / 20);
        }

        [Fact]
        public void TurningTheDeviceKeepsTheSceneWithoutDownloadingItAgain()
        {
            string portrait = Snapshot("portrait"), landscape = Snapshot("landscape");
            // The rotate command turns the device while the scene is shown.
            string screen = mHost.Run("view drive3d:" + mServer.Url("Tower/Scene.Scene.js"), "wait 3000", "snapshot " + portrait,
                "rotate", "wait 2000", "screen", "snapshot " + landscape);

            // After rotation the view is 800 wide and 480 high.
            Assert.Contains("orientation: landscape 800x480", screen);
            Assert.Contains("activity: FenriVex.MainActivity", screen.Substring(screen.LastIndexOf("> screen")));
            // Still the requests of the first download: the rotated screen reuses the loaded
            // scene.
            Assert.Equal(5, mServer.Requests);
            // The landscape threshold is 9600 pixels, half the 19200 used for portrait.
            Assert.True(ModelPixels(landscape) > 800 * 480 / 40);
            // The top-left pixel must differ between the two orientations.
            Assert.NotEqual(Pixel(portrait, 0, 0), Pixel(landscape, 0, 0));
        }

        [Fact]
        public void TurningTheDeviceBeforeADownloadFailsShowsTheDialogOnTheNewScreen()
        {
            // The second part is missing, and answered late so that the turn comes first.
            CopyFolder(Path.Combine(mContent, "Tower"), Path.Combine(mContent, "Broken"));
            // With the roof file gone, the server answers its request with 404.
            File.Delete(Path.Combine(mContent, "Broken", "Roof.Part.js"));
            // The roof request is held two seconds, so the rotation at 700 ms comes before the
            // failure.
            mServer.Slow = "Roof.Part.js";

            string screen = mHost.Run("view drive3d:" + mServer.Url("Broken/Scene.Scene.js"), "wait 700", "rotate", "wait 3000", "screen");

            // The host prints a crash line when the app throws; none may appear.
            Assert.DoesNotContain("crash:", screen);
            Assert.Contains("dialog: QuadeFen 3D: The model failed to download, please try again. [OK]", screen);
        }

        [Fact]
        public void ALinkOpenedWhileAnotherDownloadsIsTheOneThatLoads()
        {
            // The first scene's roof is still on its way when the second link opens: that download
            // is dropped, and the second link's scene loads alone.
            mServer.Slow = "Roof.Part.js";
            // The same link is opened twice, 1200 ms apart, while the first roof request is still
            // held.
            string tower = "view drive3d:" + mServer.Url("Tower/Scene.Scene.js");
            // The long wait covers the second download's own two-second roof delay.
            string again = mHost.Run(tower, "wait 1200", tower, "wait 8000", "screen", "menu");

            Assert.DoesNotContain("dialog:", again);
            Assert.Contains("view downloadPanel invisible", again);
            // The final menu offers Save, so a scene did finish loading.
            Assert.Contains("menu: Save (enabled)", again);
        }

        [Fact]
        public void ABinarySceneDrawsItsTextureAndAPartWithoutNormalsInItsColour()
        {
            // Four quads: above, a lit one with a green texture, and one with no normals nor
            // appearance of its own, blue from its instance; below, with no appearance anywhere,
            // a lit one (black: no intensities) and one without normals (white).
            string folder = Path.Combine(mContent, "Crate");
            Directory.CreateDirectory(folder);
            // Builds two triangles covering the unit square from (x, y) to (x+1, y+1) on z = 0, 18
            // floats; e.g. quad(-1, 0) spans x -1..0 and y 0..1, the upper-left quarter of the
            // bounding box.
            Func<float, float, float[]> quad = (x, y) => new[] { x, y, 0, x + 1, y, 0, x + 1, y + 1, 0, x, y, 0, x + 1, y + 1, 0, x, y + 1, 0f };
            // The scene is marked Binary, and every part, normals and coordinates file below is
            // written with the .bin extension.
            File.WriteAllText(Path.Combine(folder, "Scene.Scene.js"), Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                Binary = true,
                Name = "Crate",
                BoundingBox = new float[] { -1, -1, 0, 1, 1, 0 },
                Appearances = new object[]
                {
                    new { Name = "Wood", Color = new float[] { 1, 1, 1, 1 }, AmbientIntensity = 1, DiffuseIntensity = 1, TextureName = "wood.png", ScaleFactor = 1 },
                    new { Name = "Blue", Color = new float[] { 0, 0, 1, 1 } },
                },
                Instances = new object[] { new { Id = 1, Name = "Face", ComponentType = 1 }, new { Id = 2, Name = "Flat", ComponentType = 1, Appearance = "Blue" }, new { Id = 3, Name = "Dark", ComponentType = 1 }, new { Id = 4, Name = "Bare", ComponentType = 1 } },
            }));
            // Face uses flags 3 and fallback appearance 1, with one geometry whose appearance
            // index is 0 and one appearance name, Wood.
            File.WriteAllBytes(Path.Combine(folder, "Face.Part.bin"), BinaryFiles.Part(3, 1, new[] { quad(-1, 0) }, new[] { 0 }, new[] { "Wood" }));
            // Six normals of (0,0,1), one for each vertex of a quad, all facing +z; Face and Dark
            // share them.
            byte[] normals = BinaryFiles.Floats(BinaryFiles.NormalsType, new float[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1 });
            File.WriteAllBytes(Path.Combine(folder, "Face.Normals.bin"), normals);
            File.WriteAllBytes(Path.Combine(folder, "Dark.Part.bin"), BinaryFiles.Part(1, 0, new[] { quad(-1, -1) }, new[] { 0 }, new string[0]));
            File.WriteAllBytes(Path.Combine(folder, "Dark.Normals.bin"), normals);
            File.WriteAllBytes(Path.Combine(folder, "Bare.Part.bin"), BinaryFiles.Part(0, 0, new[] { quad(0, -1) }, new[] { 0 }, new string[0]));
            // Two coordinates for each of Face's six vertices, mapping its quad onto the whole
            // texture.
            File.WriteAllBytes(Path.Combine(folder, "Face.TextureCoordinates.bin"), BinaryFiles.Floats(BinaryFiles.TextureCoordinatesType, new float[] { 0, 0, 1, 0, 1, 1, 0, 0, 1, 1, 0, 1 }));
            File.WriteAllBytes(Path.Combine(folder, "Flat.Part.bin"), BinaryFiles.Part(0, 0, new[] { quad(0, 0) }, new[] { 0 }, new string[0]));
            using (var texture = new SKBitmap(4, 4))
            {
                // A 4x4 texture in a single pure green.
                texture.Erase(SKColors.Lime);
                File.WriteAllBytes(Path.Combine(folder, "wood.png"), texture.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }

            string png = Snapshot("crate");
            string screen = mHost.Run("view drive3d:" + mServer.Url("Crate/Scene.Scene.js"), "wait 3000", "snapshot " + png);

            Assert.DoesNotContain("crash:", screen);
            // In the 480x800 view, x 170 and 310 fall left and right of centre, y 330 above it and
            // y 470 below, one point in each quad.
            SKColor face = Pixel(png, 170, 330), flat = Pixel(png, 310, 330);
            // The textured quad only needs to be clearly green, since lighting changes its exact
            // shade.
            Assert.True(face.Green > 100 && face.Red < 40 && face.Blue < 40, "textured: " + face);
            // The unlit quad without normals takes exactly its instance's blue.
            Assert.Equal(new SKColor(0, 0, 255), flat);
            Assert.Equal(new SKColor(0, 0, 0), Pixel(png, 170, 470));
            Assert.Equal(SKColors.White, Pixel(png, 310, 470));
        }
    }
}
