/*
 * OpenGL ES 2 view that renders a downloaded 3D scene over a background image; touch rotates the
 * scene and a pinch scales it. OnLoad wires touch handling, sizes the viewport, creates the Engine
 * with this view as its timer and viewport source, loads the background sprite and the pending
 * scene, then starts the game loop. Each frame clears, draws the sprite and raises RenderFrame.
 * Scenes arrive through the Scene property, through OpenUrl followed by OnLoad, or through
 * LoadScene.
 */
#region Using Statements
using System;
using System.IO;
using System.Linq;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;

using GalviRen.Core.Graphics.Rendering.Platform.ES2;
using GalviRen.Core.Graphics.Scene;
using GalviRen.Core.Download;
using GalviRen.Core.Download.Asynchronous;
using GalviRen.Core.Math;
using GalviRen.Utility.Scene;
using Android.Graphics;
#endregion

namespace FenriVex
{
	/// <summary>
	/// The main class for the Thor Client App. This class loads a platform independent content
	/// URI and servers it as a QuadeFen 3D Scene.
	/// </summary>
	public class ThorView : OpenTK.Platform.Android.AndroidGameView, IAnimationTimer, IViewportManager, View.IOnTouchListener, ScaleGestureDetector.IOnScaleGestureListener
	{
		#region Constructors
		public ThorView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			// At most two downloads run at once; the same manager is reset before each new scene.
			mDownloadManager = new DownloadManager(new AsyncPlatformDownloader(maxDownloaders: 2));
			LoadOnResume = false;
			Log.Info(APP_NAME, "Creating Thor View");
		}
		#endregion
		#region Object Fields
		public StandardSceneSetup Scene
		{
			get
			{
				return mSceneSetup;
			}
			set
			{
				mSceneSetup = value;
				// Setting the scene before OnLoad only stores it, since LoadScene skips engine
				// wiring while mEngine is null; OnLoad then attaches it.
				LoadScene(value);
			}
		}

		const string APP_NAME = "QuadeFen-Thor";
		int mViewportWidth;
		int mViewportHeight;
		float mViewportRatio;

		Action<int> mRenderFrameEvent;

		private Engine mEngine;

		private string mLaunchedUrl;
		private RenderSprite mSprite;

		ScaleGestureDetector mScaleDetector;
		float mPinchSpan;
		float mModelScale;
		float mPinchSpanOrigin;

		float mPreviousX;
		float mPreviousY;

		/// <summary>
		/// -1 marks no previous tap or pinch; CurrentTimeMillis values are far larger, so the first
		/// touch never counts as a double tap or as following a pinch.
		/// </summary>
		long mPrevTapTimeInMillis = -1;
		long mPrevScaleTimeInMillis = -1;

		StandardSceneSetup mSceneSetup;

		// Downloading
		readonly DownloadManager mDownloadManager;

		#endregion

		#region Rotation

		bool IOnTouchListener.OnTouch(View v, MotionEvent e)
		{
			if (mSceneSetup == null)
			{ return true; }

			long currTime = Java.Lang.JavaSystem.CurrentTimeMillis();

			// The scale detector sees every event first. During a pinch and for 250 ms after it,
			// single-finger handling is skipped, so the finger left over from a pinch doesn't
			// rotate the model.
			mScaleDetector.OnTouchEvent(e);

			if (mScaleDetector.IsInProgress)
			{
				mPrevScaleTimeInMillis = currTime;
				return true;
			}

			if ((currTime-mPrevScaleTimeInMillis) < 250)
			{ return true; }

			switch (e.Action)
			{
				case MotionEventActions.Down:

					// Two downs within 250 ms zoom to fit and sync mModelScale; the tap time isn't
					// updated in this branch, so it still dates from the first tap.
					if ((currTime - mPrevTapTimeInMillis) < 250)
					{
						mSceneSetup.ZoomToFit();
						mModelScale = mSceneSetup.Scale;
					}
					else
					{
						mPrevTapTimeInMillis = currTime;

						mPreviousX = e.GetX();
						mPreviousY = e.GetY();
					}
					
					break;
				case MotionEventActions.Move:
					// Deltas are measured from the last Down or Move position, so each Move
					// rotates only by the distance since the previous event.
					float deltaX = e.GetX() - mPreviousX;
					float deltaY = e.GetY() - mPreviousY;

					mPreviousX = e.GetX();
					mPreviousY = e.GetY();

					Rotate(deltaX, deltaY);
					break;
			}

			return true;
		}

		/// <summary>
		/// A drag across the full width or height turns the model by 2π. For example, a 270-pixel
		/// horizontal drag on a 1080-pixel-wide view turns it π/2 about the screen Y axis.
		/// </summary>
		private void Rotate(double x, double y)
		{
			Node rotationNode = mSceneSetup.RotationNode;
			Transform transform = (Transform)rotationNode.Get("viewTransform");

			double angleX = (Math.PI * 2 / Width) * x;
			double angleY = (Math.PI * 2 / Height) * y;

			Transform.RotateScreenY(transform, (float) angleX);
			Transform.RotateScreenX(transform, (float) angleY);

			rotationNode.Set("viewTransform", transform);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Determines if content should be reload when resuming
		/// </summary>
		public bool LoadOnResume { get; set; }

		public override void Resume()
		{
			Log.Info(APP_NAME, "Resuming Android Game View!");

			base.Resume();
		}

		public override void Pause()
		{
			Log.Info(APP_NAME, "Pausing Android Game View!");

			base.Pause();
		}

		#region IOnScaleGestureListener
		public bool OnScale(ScaleGestureDetector detector)
		{
			float currentSpan = detector.CurrentSpan;
			// The scale changes by the ratio of the current span to the previous callback's span,
			// e.g. scale 2.0 with the span growing from 300 to 330 becomes 2.2.
			mModelScale = mSceneSetup.Scale * (currentSpan / mPinchSpan);
			mPinchSpan = currentSpan;
			mSceneSetup.Scale = mModelScale;
			
			return true;
		}

		public bool OnScaleBegin(ScaleGestureDetector detector)
		{
			mPinchSpanOrigin = detector.CurrentSpan;
			mPinchSpan = detector.CurrentSpan;
			return true;
		}

		public void OnScaleEnd(ScaleGestureDetector detector)
		{
		}
		#endregion
		#endregion

		#region Overriden Methods - FrameBuffer
		/// <summary>
		/// Creates the frame buffer.
		/// </summary>
		protected override void CreateFrameBuffer()
		{
			// Tries the default ES2 configuration first, then a fallback AndroidGraphicsMode if
			// that throws; either success makes the context current and returns, and only when
			// both fail does an exception end view creation.
			ContextRenderingApi = OpenTK.Graphics.GLVersion.ES2;
			try
			{
				Log.Verbose(APP_NAME, "Loading with default settings");
				base.CreateFrameBuffer();

				MakeCurrent();
				GraphicsContext.ErrorChecking = true;
				return;
			}
			catch (Exception ex)
			{
				Log.Verbose(APP_NAME, "{0}", ex);
			}
			try
			{
				Log.Verbose(APP_NAME, "Loading with custom Android settings (low mode)");
				GraphicsMode = new OpenTK.Platform.Android.AndroidGraphicsMode(new ColorFormat(0), 0, 0, 0, 0, false);
				base.CreateFrameBuffer();

				MakeCurrent();
				GraphicsContext.ErrorChecking = true;
				return;
			}
			catch (Exception ex)
			{
				Log.Verbose(APP_NAME, "{0}", ex);
			}
			throw new Exception("Can't load egl, aborting");
		}

		/// <summary>
		/// Destroys the frame buffer.
		/// </summary>
		protected override void DestroyFrameBuffer()
		{
			Log.Verbose(APP_NAME, "FrameBuffer destroyed");
			base.DestroyFrameBuffer();
		}
		#endregion

		#region Overriden Methods
		/// <summary>
		/// Called when [unload].
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void OnUnload(EventArgs e)
		{
			Log.Info( APP_NAME, "On Unload");
			// Undoes what OnLoad set up: GL data, the touch listener, frame subscribers and the
			// engine.
			GLData.Clear();

			SetOnTouchListener(null);

			mRenderFrameEvent = null;

			if (mEngine != null)
			{
				mEngine.Reset();
				mEngine = null;
			}

			base.OnUnload(e);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:Android.Views.View"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (mScaleDetector != null)
				mScaleDetector.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called when [load].
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void OnLoad(EventArgs e)
		{
			Log.Info( APP_NAME, "OnLoad");

			// Makes the context current before base.OnLoad and the Engine and RenderSprite setup
			// below.
			MakeCurrent();

			base.OnLoad(e);

			// Bind Touch Semantics handler
			this.SetOnTouchListener(this);
			mScaleDetector = new ScaleGestureDetector(Context,this);

			mViewportHeight = this.Height;
			mViewportWidth = this.Width;
			mViewportRatio = (float)this.Width / this.Height;

			mEngine = new Engine(this, this);

			mDownloadManager.Reset();

			int bitmapResource;
			MainActivity activity = (MainActivity)Context;
			// The background matches the current orientation; InScaled false keeps the resource's
			// own pixel size instead of density scaling, and the Bitmap is disposed once the
			// sprite is built.
			if (activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
			bitmapResource = Resource.Drawable.Background_Landscape;
			else
				bitmapResource = Resource.Drawable.Background_Portrait;

			BitmapFactory.Options opts = new BitmapFactory.Options();
			opts.InScaled = false;
			using (Bitmap bitmap = BitmapFactory.DecodeResource(Resources, bitmapResource, opts))
			{
				mSprite = new RenderSprite(bitmap);
			}


			// A scene that is already set is reattached, unless LoadOnResume asks for a reload
			// from mLaunchedUrl; that URL is also used when no scene exists. LoadOnResume is then
			// cleared.
			if (mSceneSetup != null && !LoadOnResume)
				LoadScene(mSceneSetup);
			else
			{
				if (!string.IsNullOrEmpty(mLaunchedUrl))
				{
					if (mSceneSetup == null)
						mSceneSetup = new StandardSceneSetup();
					LoadScene(mLaunchedUrl);
				}
			}

			LoadOnResume = false;

			Run();
		}

		private void ResumeCode()
		{
			// Reloads only when the engine exists and ChosenModel gives a scene id that differs,
			// ignoring case, from the one launched.
			if (LoadOnResume)
			{ return; }

			var intentData = ModelListActivity.ChosenModel;
			if (string.IsNullOrEmpty(intentData))
				return;

			if (mEngine != null)
			{
				string id = "Models/" + intentData + "/Data/Scene.Scene.js";
				if (!string.Equals(id, mLaunchedUrl, StringComparison.OrdinalIgnoreCase))
				{
					mLaunchedUrl = id;
					LoadScene(mLaunchedUrl);
				}
			}
		}
		public void ZoomToFit()
		{
			mSceneSetup.ZoomToFit();
			mModelScale = mSceneSetup.Scale;
		}
		/// <summary>
		/// Raises the <see cref="E:System.EventArgs" /> event.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected override void OnResize(EventArgs e)
		{
			MakeCurrent();

			mViewportHeight = this.Height;
			mViewportWidth = this.Width;
			mViewportRatio = (float)this.Width / this.Height;

			GL.Viewport(0, 0, mViewportWidth, mViewportHeight);
		}

		protected override void OnUpdateFrame(FrameEventArgs e)
		{
			base.OnUpdateFrame(e);
		}

		/// <summary>
		/// Raises the <see cref="E:RenderFrame" /> event.
		/// </summary>
		/// <param name="e">The <see cref="FrameEventArgs"/> instance containing the event data.</param>
		protected override void OnRenderFrame(FrameEventArgs e)
		{
			base.OnRenderFrame(e);

			RenderCore();
		}

		private void RenderCore()
		{
			GraphicsContext.ErrorChecking = true;

			GL.ClearColor(System.Drawing.Color.White);
			GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

			mSprite.Draw();
			// The engine's handler runs only once a scene node exists; before that, only the
			// background shows.
			if (mSceneSetup != null && mSceneSetup.SceneNode != null)
			{
				mRenderFrameEvent(Environment.TickCount);
			}

			this.SwapBuffers();
			// Releases the context after each frame, so OnLoad and OnResize make it current again
			// before their GL calls.
			GraphicsContext.MakeCurrent(null);
		}

		#endregion

		#region IViewportManager
		public int ViewportWidth
		{
			get { return mViewportWidth; }
		}
		public int ViewportHeight
		{
			get { return mViewportHeight; }
		}
		public float ViewportRatio
		{
			get { return mViewportRatio; }
		}
		#endregion

		#region IAnimationTimer Members
		/// <summary>
		/// Occurs when [render frame].
		/// </summary>
		event Action<int> IAnimationTimer.RenderFrame
		{
			add { mRenderFrameEvent += value; }
			remove { mRenderFrameEvent -= value; }
		}

		/// <summary>
		/// Starts this instance.
		/// </summary>
		void IAnimationTimer.Start(bool once)
		{

		}

		/// <summary>
		/// Stops this instance.
		/// </summary>
		void IAnimationTimer.Stop()
		{

		}
		#endregion

		/// <summary>
		/// Public entry point to load websites.
		/// </summary>
		/// <param name="url"></param>
		/// <param name="resetScene"></param>
		public void OpenUrl(string url, bool resetScene = false)
		{
			// Only records the URL; the scene loads on the next OnLoad, and resetScene drops the
			// current setup so OnLoad takes the URL path.
			mLaunchedUrl = url;

			if (resetScene)
				mSceneSetup = null;
		}

		/// <summary>
		/// Reset the content
		/// </summary>
		public void Reset()
		{
			mEngine.Reset();
			mDownloadManager.Reset();
		}

		internal void LoadScene(string sceneUrl)
		{
			// Needs mEngine from OnLoad. It resets the engine and downloads, then attaches a fresh
			// setup's camera and scene nodes before any content arrives.
			mEngine.Reset();

			mSceneSetup = new StandardSceneSetup();

			// Set engine nodes
			mEngine.CameraNode = mSceneSetup.CameraNode;
			mEngine.SceneNode = mSceneSetup.SceneNode;

			mDownloadManager.Reset();

			// .drive3d packages go straight to MainActivity. Other URLs get a SceneDownloader
			// whose callbacks run on the UI thread, and files under the temp path are passed with
			// deleteFile set.
			if (sceneUrl.EndsWith(".drive3d", StringComparison.OrdinalIgnoreCase))
			{
				((MainActivity)this.Context).LoadScene(sceneUrl);
				return;
			}
			else // Load a content from a uri
			{
				var downloader = new SceneDownloader(mSceneSetup.Scene, mSceneSetup.SceneNode, mDownloadManager, sceneUrl, new AsyncDownloadDispatcher(((MainActivity)Context).RunOnUiThread));
				bool deleteFile = false;
				if (sceneUrl.StartsWith(System.IO.Path.GetTempPath(), StringComparison.OrdinalIgnoreCase))
				{
					deleteFile = true;
				}
				((MainActivity)Context).LoadScene(downloader, deleteFile);
			}
		}

		/// <summary>
		/// Load a user created package of models
		/// </summary>
		/// <param name="item"></param>
		internal void LoadScene(StandardSceneSetup item)
		{
			mSceneSetup = item;

			if (mEngine!=null)
			{
				mEngine.Reset();

				// Set engine nodes
				mEngine.CameraNode = mSceneSetup.CameraNode;
				mEngine.SceneNode = mSceneSetup.SceneNode;

				mDownloadManager.Reset();
			}
		}
	}
}
