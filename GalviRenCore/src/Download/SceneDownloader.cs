using System;
using System.Collections.Generic;
using System.IO;

using IO = GalviRen._PAL.IO;
using PAL = GalviRen._PAL.PAL;
using GalviRen.Core.Download.Data;
using GalviRen.Core.Download.Serialization.Binary;
using GalviRen.Core.Download.Serialization.Json;
using GalviRen.Core.Graphics.Scene;
using GalviRen.Core.Math;

namespace GalviRen.Core.Download
{
	/// <summary>
	/// Downloads a scene package (see the README: Scene.Scene.js, then each part with its normals,
	/// texture coordinates and textures) and builds it below the scene node. Files are fetched
	/// through the download manager and read on its worker threads; the scene graph changes and
	/// every event is raised on the UI thread through the dispatcher. Each expected file is
	/// counted before the file that announced it is counted as downloaded, so the downloaded
	/// counts reach the expected ones only at the end.
	/// </summary>
	public class SceneDownloader
	{
		private const string NODE_NAME_WORLD_TRANSFORM = "worldTransform";

		private GalviRen.Core.Graphics.Scene.Scene mScene;
		private Node mSceneNode;
		private DownloadManager mDownloadManager;
		private IDownloadDispatcher mDispatcher;
		private string mUrl;
		private string mBaseUrl;
		private string mDownloadDirectory;
		private Guid mGuid = Guid.NewGuid();

		private SceneFile mSceneFile;
		private Dictionary<string, ComponentMaterial> mAppearances = new Dictionary<string, ComponentMaterial>();
		// Each part's instance nodes with the appearance name each instance gives.
		private Dictionary<string, List<KeyValuePair<Node, string>>> mPartInstances = new Dictionary<string, List<KeyValuePair<Node, string>>>();
		// Each part's geometry nodes: one array a geometry, one node an instance.
		private Dictionary<string, List<Node>[]> mGeometryNodes = new Dictionary<string, List<Node>[]>();
		// The geometry nodes of each part that draw a texture.
		private Dictionary<string, HashSet<Node>> mTexturedNodes = new Dictionary<string, HashSet<Node>>();
		// The nodes waiting for each texture, and the textures that have arrived.
		private Dictionary<string, List<Node>> mTextureNodes = new Dictionary<string, List<Node>>();
		private Dictionary<string, Image> mImages = new Dictionary<string, Image>();

		public event EventHandler SceneDownloaded;
		public event EventHandler ModelDownloaded;
		public event EventHandler NormalsDownloaded;
		public event EventHandler TextureCoordinatesDownloaded;
		public event EventHandler TextureDownloaded;

		public event EventHandler SceneDownloadFailed;
		public event EventHandler ModelDownloadFailed;
		public event EventHandler NormalsDownloadFailed;
		public event EventHandler TextureCoordinatesDownloadFailed;
		public event EventHandler TextureDownloadFailed;

		public SceneDownloader(GalviRen.Core.Graphics.Scene.Scene scene, Node sceneNode, DownloadManager downloadManager, string url, IDownloadDispatcher dispatcher)
		{
			mScene = scene;
			mSceneNode = sceneNode;
			mDownloadManager = downloadManager;
			mUrl = url;
			mBaseUrl = url.Substring(0, url.LastIndexOf('/') + 1);
			mDispatcher = dispatcher;
		}

		/// <summary>
		/// Gets the folder that web downloads are copied into: a fresh one for each scene that is
		/// downloaded over HTTP, null while a scene from elsewhere loads.
		/// </summary>
		public static string DownloadDirectory { get; private set; }

		public string Url
		{
			get { return mUrl; }
		}

		public int TotalModels { get; private set; }
		public int DownloadedModels { get; private set; }
		public int ExpectedNormals { get; private set; }
		public int DownloadedNormals { get; private set; }
		public int ExpectedTextureCoordinates { get; private set; }
		public int DownloadedTextureCoordinates { get; private set; }
		public int ExpectedTextures { get; private set; }
		public int DownloadedTextures { get; private set; }

		/// <summary>
		/// Starts downloading the scene file.
		/// </summary>
		public void Start()
		{
			mDownloadDirectory = null;
			if (mUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
			{
				mDownloadDirectory = Path.Combine(IO.GetTempPath(), mGuid.ToString("N"));
				IO.CreateDirectory(mDownloadDirectory);
			}
			DownloadDirectory = mDownloadDirectory;

			Download(Path.GetFileName(mUrl), data => Json.ParseSceneFile(data.AsString()), OnSceneFile, () => SceneDownloadFailed);
		}

		/// <summary>
		/// Saves a scene downloaded over HTTP to &lt;Personal&gt;/DWContent/&lt;scene name&gt;: its files in
		/// Data/ and a thumbnail of the current frame, a quarter of the given view size, as Img.png.
		/// The GL context must be current.
		/// </summary>
		/// <returns>Whether the scene was saved.</returns>
		public bool Save(int width, int height)
		{
			if (mDownloadDirectory == null || mSceneFile == null)
			{
				return false;
			}

			try
			{
				string folder = Path.Combine(IO.GetPersonalFolderPath(), "DWContent", mSceneFile.Name);
				string data = Path.Combine(folder, "Data");
				IO.CreateDirectory(data);
				foreach (string file in IO.GetFiles(mDownloadDirectory))
				{
					IO.MoveFile(file, Path.Combine(data, Path.GetFileName(file)));
				}

				return PAL.SaveTexture(Path.Combine(folder, "Img.png"), width, height, width / 4, height / 4);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Downloads a file beside the scene file, reads it on the worker thread and hands the
		/// result to the UI thread; a failed download or read raises the failure event instead.
		/// </summary>
		private void Download<T>(string name, Func<IDownloadData, T> read, Action<T> apply, Func<EventHandler> failed)
		{
			var request = new DownloadRequest(mBaseUrl + name, r =>
			{
				T result = default(T);
				bool succeeded = r.Error == DownloadError.Succeeded;
				if (succeeded)
				{
					try
					{
						result = read(r.Result);
					}
					catch (Exception)
					{
						succeeded = false;
					}
				}

				if (succeeded)
				{
					mDispatcher.RunOnUI(() => apply(result));
				}
				else
				{
					mDispatcher.RunOnUI(() => Raise(failed()));
				}
			}, mGuid);

			mDownloadManager.Download(request);
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private string Extension(string kind)
		{
			return kind + (mSceneFile.Binary ? ".bin" : ".js");
		}

		private float[] ReadFloats(IDownloadData data, Func<Stream, float[]> readBinary)
		{
			if (mSceneFile.Binary)
			{
				using (var stream = new MemoryStream(data.AsBlob()))
				{
					return readBinary(stream);
				}
			}

			return Json.ParseFloats(data.AsString());
		}

		/// <summary>
		/// Builds the instance nodes, centres the content on its bounding box and starts the part
		/// downloads.
		/// </summary>
		private void OnSceneFile(SceneFile sceneFile)
		{
			mSceneFile = sceneFile;

			if (sceneFile.Appearances != null)
			{
				foreach (var appearance in sceneFile.Appearances)
				{
					mAppearances[appearance.Name] = appearance;
				}
			}

			float[] box = sceneFile.BoundingBox;
			if (box != null)
			{
				float[] center = Math3D.GetCenterOfBoundingBox(box, 0, box, 3);
				mSceneNode.Set(NODE_NAME_WORLD_TRANSFORM, Transform.Translate(null, -center[0], -center[1], -center[2]));
				mScene.BoundingBox = box;
			}

			AddInstances(mSceneNode, sceneFile.Instances);

			Raise(SceneDownloaded);

			foreach (string part in mPartInstances.Keys)
			{
				string name = part;
				Download(Extension(name + ".Part"), data => ReadPart(data), component => OnPart(name, component), () => ModelDownloadFailed);
			}
		}

		private void AddInstances(Node parent, ComponentInstance[] instances)
		{
			if (instances == null)
			{
				return;
			}

			foreach (var instance in instances)
			{
				Node node = mScene.Nodes.Create();
				if (instance.Transform != null)
				{
					node.Transform = Transform.ToTransform(instance.Transform);
				}
				ApplyAppearance(node, instance.Appearance);

				if (instance.ComponentType == ComponentType.Part)
				{
					List<KeyValuePair<Node, string>> partInstances;
					if (!mPartInstances.TryGetValue(instance.Name, out partInstances))
					{
						mPartInstances[instance.Name] = partInstances = new List<KeyValuePair<Node, string>>();
						TotalModels++;
					}
					partInstances.Add(new KeyValuePair<Node, string>(node, instance.Appearance));
				}

				AddInstances(node, instance.Instances);
				parent.Children.Add(node);
			}
		}

		private void ApplyAppearance(Node node, string name)
		{
			ComponentMaterial appearance;
			if (name == null || !mAppearances.TryGetValue(name, out appearance))
			{
				return;
			}

			if (appearance.Color != null)
			{
				node.UniformColor = new ArraySegment<float>(appearance.Color);
			}
			node.AmbientIntensity = appearance.AmbientIntensity;
			node.DiffuseIntensity = appearance.DiffuseIntensity;
			node.SpecularIntensity = appearance.SpecularIntensity;
			node.Reflectivity = appearance.Reflectivity;
			node.TextureScaleFactor = appearance.ScaleFactor;
			node.TextureAngle = appearance.Angle;
		}

		private ComponentData ReadPart(IDownloadData data)
		{
			if (mSceneFile.Binary)
			{
				using (var stream = new MemoryStream(data.AsBlob()))
				using (var reader = new PartGeometryReader(stream))
				{
					return reader.Read();
				}
			}

			return Json.ParseComponentData(data.AsString());
		}

		/// <summary>
		/// Gives every instance of the part a node for each geometry, then asks for the normals,
		/// texture coordinates and textures that the part needs.
		/// </summary>
		private void OnPart(string name, ComponentData component)
		{
			int count = component.Geometry.Count;
			var geometryNodes = new List<Node>[count];
			var texturedNodes = new HashSet<Node>();
			var textures = new List<string>();

			for (int i = 0; i < count; i++)
			{
				ComponentGeometry geometry = component.Geometry[i];
				var mesh = new Mesh(name + "#" + i, MeshFormat.List, geometry.Triangles, null);
				geometryNodes[i] = new List<Node>();

				foreach (var instance in mPartInstances[name])
				{
					Node node = mScene.Nodes.Create();
					node.Mesh = mesh;
					ApplyAppearance(node, geometry.Appearance ?? component.Appearance);
					instance.Key.Children.Add(node);
					geometryNodes[i].Add(node);

					ComponentMaterial appearance;
					string appearanceName = geometry.Appearance ?? component.Appearance ?? instance.Value;
					if (appearanceName != null && mAppearances.TryGetValue(appearanceName, out appearance) && !string.IsNullOrEmpty(appearance.TextureName))
					{
						texturedNodes.Add(node);
						AddTexturedNode(appearance.TextureName, node, textures);
					}
				}
			}

			mGeometryNodes[name] = geometryNodes;
			mTexturedNodes[name] = texturedNodes;

			if (component.HasNormals)
			{
				ExpectedNormals++;
				Download(Extension(name + ".Normals"), data => CutRanges(component, ReadFloats(data, s => new PartNormalsReader(s).Read()), 3), normals => OnNormals(name, normals), () => NormalsDownloadFailed);
			}

			if (texturedNodes.Count > 0)
			{
				ExpectedTextureCoordinates++;
				Download(Extension(name + ".TextureCoordinates"), data => CutRanges(component, ReadFloats(data, s => new PartTextureCoordinatesReader(s).Read()), 2), coordinates => OnTextureCoordinates(name, coordinates), () => TextureCoordinatesDownloadFailed);
			}

			foreach (string texture in textures)
			{
				string textureName = texture;
				ExpectedTextures++;
				Download(textureName, data => data.AsBlob(), bytes => OnTexture(textureName, bytes), () => TextureDownloadFailed);
			}

			DownloadedModels++;
			Raise(ModelDownloaded);
		}

		/// <summary>
		/// Gives the node its texture when it has arrived, or has it wait for it; a texture not
		/// asked for yet is added to the list to download.
		/// </summary>
		private void AddTexturedNode(string texture, Node node, List<string> textures)
		{
			Image image;
			if (mImages.TryGetValue(texture, out image))
			{
				node.TextureImage = image;
				return;
			}

			List<Node> waiting;
			if (!mTextureNodes.TryGetValue(texture, out waiting))
			{
				mTextureNodes[texture] = waiting = new List<Node>();
				textures.Add(texture);
			}
			waiting.Add(node);
		}

		/// <summary>
		/// Cuts each geometry's range of the values, valuesPerVertex floats a vertex, geometries in
		/// order; runs on the download worker, so values too few for the part fail the read.
		/// </summary>
		private static ArraySegment<float>?[] CutRanges(ComponentData component, float[] values, int valuesPerVertex)
		{
			var all = new ArraySegment<float>(values);
			var views = new ArraySegment<float>?[component.Geometry.Count];
			int offset = 0;

			for (int i = 0; i < views.Length; i++)
			{
				int length = component.Geometry[i].Triangles.Length / 3 * valuesPerVertex;
				views[i] = PAL.CreateView(all, offset, length);
				offset += length;
			}

			return views;
		}

		/// <summary>
		/// Calls apply with each geometry's nodes and its range.
		/// </summary>
		private void ForEachGeometry(string name, ArraySegment<float>?[] views, Action<Node, ArraySegment<float>?> apply)
		{
			for (int i = 0; i < views.Length; i++)
			{
				foreach (Node node in mGeometryNodes[name][i])
				{
					apply(node, views[i]);
				}
			}
		}

		private void OnNormals(string name, ArraySegment<float>?[] normals)
		{
			ForEachGeometry(name, normals, (node, view) => node.MeshNormals = view);

			DownloadedNormals++;
			Raise(NormalsDownloaded);
		}

		private void OnTextureCoordinates(string name, ArraySegment<float>?[] coordinates)
		{
			var textured = mTexturedNodes[name];
			ForEachGeometry(name, coordinates, (node, view) =>
			{
				if (textured.Contains(node))
				{
					node.TextureCoordinates = view;
				}
			});

			DownloadedTextureCoordinates++;
			Raise(TextureCoordinatesDownloaded);
		}

		private void OnTexture(string texture, byte[] bytes)
		{
			var image = new Image(texture, bytes);
			mImages[texture] = image;

			foreach (Node node in mTextureNodes[texture])
			{
				node.TextureImage = image;
			}
			mTextureNodes.Remove(texture);

			DownloadedTextures++;
			Raise(TextureDownloaded);
		}
	}
}
