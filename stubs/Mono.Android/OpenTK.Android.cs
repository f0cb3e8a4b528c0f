// Stands in for the Android platform's part of OpenTK: the game view, drawing with a real
// OpenGL ES 2.0 context of Mesa through EGL on its surfaceless platform, into a pbuffer surface
// of the view's size.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using OpenTK.Platform;
using SkiaSharp;

namespace OpenTK.Graphics
{
    /// <summary>
    /// In this stub GLVersion has only ES2, while OpenTK's enum also offers ES1 and ES3, so code
    /// that names those does not compile here.
    /// </summary>
    public enum GLVersion
    {
        ES2 = 2
    }
}

namespace OpenTK.Platform.Android
{
    public class AndroidGraphicsMode : GraphicsMode
    {
        public AndroidGraphicsMode(ColorFormat color, int depth, int stencil, int samples, int buffers, bool stereo)
            : base(color, depth, stencil, samples, ColorFormat.Empty, buffers, stereo)
        {
        }
    }

    /// <summary>
    /// A view drawn with OpenGL ES. Resume creates the surface (CreateFrameBuffer, OnLoad,
    /// OnResize) if there is none; Run then draws frames on the UI thread, about 30 a second
    /// (MakeCurrent, OnUpdateFrame, OnRenderFrame); Pause stops them and tears the surface down
    /// (OnUnload, DestroyFrameBuffer).
    /// </summary>
    public class AndroidGameView : View
    {
        IntPtr mSurface;
        IntPtr mContext;
        EglGraphicsContext mGraphicsContext;
        int mGeneration;
        internal int mFrames;

        public AndroidGameView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal bool HasSurface
        {
            get { return mSurface != IntPtr.Zero; }
        }

        public GLVersion ContextRenderingApi { get; set; } = GLVersion.ES2;

        public AndroidGraphicsMode GraphicsMode { get; set; }

        public IGraphicsContext GraphicsContext
        {
            get { return mGraphicsContext; }
        }

        protected virtual void CreateFrameBuffer()
        {
            IntPtr display = Egl.Display;
            AndroidGraphicsMode mode = GraphicsMode ?? new AndroidGraphicsMode(new ColorFormat(8, 8, 8, 8), 16, 0, 0, 2, false);
            int[] configAttributes =
            {
                Egl.SURFACE_TYPE, Egl.PBUFFER_BIT, Egl.RENDERABLE_TYPE, Egl.OPENGL_ES2_BIT,
                Egl.RED_SIZE, mode.ColorFormat.Red, Egl.GREEN_SIZE, mode.ColorFormat.Green,
                Egl.BLUE_SIZE, mode.ColorFormat.Blue, Egl.ALPHA_SIZE, mode.ColorFormat.Alpha,
                Egl.DEPTH_SIZE, mode.Depth, Egl.STENCIL_SIZE, mode.Stencil, Egl.NONE
            };
            var configs = new IntPtr[1];
            int count;
            if (!Egl.eglChooseConfig(display, configAttributes, configs, 1, out count) || count == 0)
                throw new InvalidOperationException("eglChooseConfig found no config for " + mode);
            mSurface = Egl.eglCreatePbufferSurface(display, configs[0], new[] { Egl.WIDTH, Width, Egl.HEIGHT, Height, Egl.NONE });
            if (mSurface == IntPtr.Zero)
                throw new InvalidOperationException("eglCreatePbufferSurface failed: 0x" + Egl.eglGetError().ToString("x"));
            mContext = Egl.eglCreateContext(display, configs[0], IntPtr.Zero, new[] { Egl.CONTEXT_CLIENT_VERSION, (int)ContextRenderingApi, Egl.NONE });
            if (mContext == IntPtr.Zero)
            {
                Egl.eglDestroySurface(display, mSurface);
                mSurface = IntPtr.Zero;
                throw new InvalidOperationException("eglCreateContext failed: 0x" + Egl.eglGetError().ToString("x"));
            }
            MakeCurrent();
            // OpenTK's GL entry points are loaded through EGL while the context is current.
            var openTK = new OpenTK.Graphics.GraphicsContext(new ContextHandle(mContext),
                name => Egl.eglGetProcAddress(name), () => new ContextHandle(Egl.eglGetCurrentContext()));
            openTK.LoadAll();
            mGraphicsContext = new EglGraphicsContext(this, openTK);
        }

        protected virtual void DestroyFrameBuffer()
        {
            if (mContext == IntPtr.Zero)
                return;
            IntPtr display = Egl.Display;
            Release();
            mGraphicsContext.Dispose();
            mGraphicsContext = null;
            Egl.eglDestroyContext(display, mContext);
            Egl.eglDestroySurface(display, mSurface);
            mContext = IntPtr.Zero;
            mSurface = IntPtr.Zero;
        }

        public void MakeCurrent()
        {
            Egl.eglMakeCurrent(Egl.Display, mSurface, mSurface, mContext);
        }

        internal static void Release()
        {
            Egl.eglMakeCurrent(Egl.Display, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }

        public void SwapBuffers()
        {
            // The surface is an EGL pbuffer, and under the EGL standard eglSwapBuffers has no
            // effect on a pbuffer, so nothing is presented as it would be on an Android window
            // surface. The drawn frame stays in the surface, which is where ReadFrame reads it.
            Egl.eglSwapBuffers(Egl.Display, mSurface);
        }

        /// <summary>
        /// As on Android, the surface comes after the activity has finished resuming: its
        /// creation is a message of its own, dropped if the view is paused first.
        /// </summary>
        public virtual void Resume()
        {
            int generation = mGeneration;
            Device.Post(() =>
            {
                if (generation != mGeneration || mSurface != IntPtr.Zero)
                    return;
                CreateFrameBuffer();
                OnLoad(EventArgs.Empty);
                OnResize(EventArgs.Empty);
            });
        }

        public virtual void Pause()
        {
            mGeneration++;
            if (mSurface == IntPtr.Zero)
                return;
            MakeCurrent();
            OnUnload(EventArgs.Empty);
            DestroyFrameBuffer();
        }

        /// <summary>
        /// Starts drawing frames, each a message on the UI thread. A frame that throws ends the
        /// loop, as it would end the app.
        /// </summary>
        public void Run()
        {
            int generation = ++mGeneration;
            Stopwatch clock = Stopwatch.StartNew();
            Action frame = null;
            frame = () =>
            {
                if (generation != mGeneration || mSurface == IntPtr.Zero)
                    return;
                var e = new FrameEventArgs(clock.Elapsed.TotalSeconds);
                clock.Restart();
                MakeCurrent();
                OnUpdateFrame(e);
                OnRenderFrame(e);
                mFrames++;
                Device.Post(frame, 33);
            };
            Device.Post(frame);
        }

        protected virtual void OnLoad(EventArgs e)
        {
        }

        protected virtual void OnUnload(EventArgs e)
        {
        }

        protected virtual void OnResize(EventArgs e)
        {
        }

        protected virtual void OnUpdateFrame(FrameEventArgs e)
        {
        }

        protected virtual void OnRenderFrame(FrameEventArgs e)
        {
        }

        /// <summary>
        /// The last drawn frame, read from the surface with the context made current and then
        /// released; null when there is no surface or nothing was drawn yet. Runs on the UI thread.
        /// </summary>
        internal unsafe Bitmap ReadFrame()
        {
            if (mSurface == IntPtr.Zero || mFrames == 0)
                return null;
            int rowBytes = Width * 4;
            var pixels = new byte[rowBytes * Height];
            MakeCurrent();
            fixed (byte* p = pixels)
                GL.ReadPixels(0, 0, Width, Height, All.Rgba, All.UnsignedByte, (IntPtr)p);
            Release();
            // GL rows start at the bottom.
            var bitmap = new SKBitmap(new SKImageInfo(Width, Height, SKColorType.Rgba8888, SKAlphaType.Unpremul));
            IntPtr destination = bitmap.GetPixels();
            for (int row = 0; row < Height; row++)
                Marshal.Copy(pixels, (Height - 1 - row) * rowBytes, destination + row * rowBytes, rowBytes);
            return new Bitmap(bitmap);
        }

        /// <summary>
        /// The view's context as an OpenTK graphics context: MakeCurrent(null) releases it.
        /// </summary>
        class EglGraphicsContext : IGraphicsContext
        {
            readonly AndroidGameView mView;
            readonly OpenTK.Graphics.GraphicsContext mOpenTK;

            public EglGraphicsContext(AndroidGameView view, OpenTK.Graphics.GraphicsContext openTK)
            {
                mView = view;
                mOpenTK = openTK;
            }

            public void MakeCurrent(IWindowInfo window)
            {
                if (window == null)
                    Release();
                else
                    mView.MakeCurrent();
            }

            public bool IsCurrent
            {
                get { return Egl.eglGetCurrentContext() == mView.mContext; }
            }

            public bool ErrorChecking
            {
                get { return mOpenTK.ErrorChecking; }
                set { mOpenTK.ErrorChecking = value; }
            }

            public void SwapBuffers()
            {
                mView.SwapBuffers();
            }

            public bool IsDisposed
            {
                get { return mOpenTK.IsDisposed; }
            }

            /// <summary>
            /// In this stub VSync and SwapInterval only store the value and never reach EGL,
            /// whereas OpenTK's contexts hand the swap interval to the driver.
            /// </summary>
            public bool VSync { get; set; }

            public int SwapInterval { get; set; }

            public void Update(IWindowInfo window)
            {
            }

            public OpenTK.Graphics.GraphicsMode GraphicsMode
            {
                get { return mView.GraphicsMode; }
            }

            public void LoadAll()
            {
                mOpenTK.LoadAll();
            }

            public void Dispose()
            {
                mOpenTK.Dispose();
            }
        }
    }

    /// <summary>
    /// The EGL calls used, from libEGL.so.1. The display is Mesa's surfaceless platform, so no
    /// window system is needed.
    /// </summary>
    static class Egl
    {
        const string Library = "libEGL.so.1";
        public const int SURFACE_TYPE = 0x3033, PBUFFER_BIT = 0x0001, RENDERABLE_TYPE = 0x3040, OPENGL_ES2_BIT = 0x0004;
        public const int RED_SIZE = 0x3024, GREEN_SIZE = 0x3023, BLUE_SIZE = 0x3022, ALPHA_SIZE = 0x3021;
        public const int DEPTH_SIZE = 0x3025, STENCIL_SIZE = 0x3026, NONE = 0x3038, WIDTH = 0x3057, HEIGHT = 0x3056;
        public const int CONTEXT_CLIENT_VERSION = 0x3098, OPENGL_ES_API = 0x30A0, PLATFORM_SURFACELESS_MESA = 0x31DD;

        static IntPtr sDisplay;

        public static IntPtr Display
        {
            get
            {
                if (sDisplay == IntPtr.Zero)
                {
                    IntPtr display = eglGetPlatformDisplay(PLATFORM_SURFACELESS_MESA, IntPtr.Zero, null);
                    int major, minor;
                    if (display == IntPtr.Zero || !eglInitialize(display, out major, out minor))
                        throw new InvalidOperationException("EGL: no surfaceless Mesa display: 0x" + eglGetError().ToString("x"));
                    eglBindAPI(OPENGL_ES_API);
                    sDisplay = display;
                }
                return sDisplay;
            }
        }

        [DllImport(Library)] public static extern IntPtr eglGetPlatformDisplay(int platform, IntPtr nativeDisplay, IntPtr[] attributes);
        [DllImport(Library)] public static extern bool eglInitialize(IntPtr display, out int major, out int minor);
        [DllImport(Library)] public static extern bool eglBindAPI(int api);
        [DllImport(Library)] public static extern bool eglChooseConfig(IntPtr display, int[] attributes, IntPtr[] configs, int size, out int count);
        [DllImport(Library)] public static extern IntPtr eglCreatePbufferSurface(IntPtr display, IntPtr config, int[] attributes);
        [DllImport(Library)] public static extern IntPtr eglCreateContext(IntPtr display, IntPtr config, IntPtr shareContext, int[] attributes);
        [DllImport(Library)] public static extern bool eglMakeCurrent(IntPtr display, IntPtr draw, IntPtr read, IntPtr context);
        [DllImport(Library)] public static extern IntPtr eglGetCurrentContext();
        [DllImport(Library)] public static extern bool eglSwapBuffers(IntPtr display, IntPtr surface);
        [DllImport(Library)] public static extern bool eglDestroySurface(IntPtr display, IntPtr surface);
        [DllImport(Library)] public static extern bool eglDestroyContext(IntPtr display, IntPtr context);
        [DllImport(Library)] public static extern int eglGetError();
        [DllImport(Library)] public static extern IntPtr eglGetProcAddress(string name);
    }
}
