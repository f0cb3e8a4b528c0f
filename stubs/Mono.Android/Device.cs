// Stands in for the Android platform: the phone's system side. One UI thread with a message
// queue, the activity stack with its lifecycle, intent resolution and the screen's orientation.
// The host program drives it; the app only reaches it through the public Android members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;

[assembly: InternalsVisibleTo("AndroidHost")]

namespace Android.App
{
    internal static class Device
    {
        class Message
        {
            public long Due;
            public Action Action;
        }

        static readonly object sLock = new object();
        static readonly List<Message> sQueue = new List<Message>();
        static Thread sUiThread;

        internal static Assembly App;
        internal static Application Application;
        internal static Resources Resources;
        internal static AssetManager Assets;
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<string> Crashes = new List<string>();

        /// <summary>
        /// Loads the app's resources and assets from its folder and starts the UI thread.
        /// </summary>
        internal static void Start(Assembly app, string folder)
        {
            if (sUiThread != null)
                return;
            App = app;
            Type resourceClass = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            Resources = new Resources(resourceClass, Path.Combine(folder, "Resources"));
            Assets = new AssetManager(Path.Combine(folder, "Assets"));
            Application = new Application();
            sUiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            sUiThread.Start();
        }

        internal static bool Landscape
        {
            get { return Resources.Configuration.Orientation == Orientation.Landscape; }
        }

        internal static int ScreenWidth
        {
            get { return Landscape ? 800 : 480; }
        }

        internal static int ScreenHeight
        {
            get { return Landscape ? 480 : 800; }
        }

        #region UI thread

        internal static bool OnUiThread
        {
            get { return Thread.CurrentThread == sUiThread; }
        }

        /// <summary>
        /// Queues an action for the UI thread; messages run in order of due time, then of posting.
        /// </summary>
        internal static void Post(Action action, int delayMillis = 0)
        {
            lock (sLock)
            {
                var message = new Message { Due = System.Environment.TickCount64 + delayMillis, Action = action };
                int i = sQueue.Count;
                while (i > 0 && sQueue[i - 1].Due > message.Due)
                    i--;
                sQueue.Insert(i, message);
                Monitor.Pulse(sLock);
            }
        }

        static void Loop()
        {
            for (;;)
            {
                Action action;
                lock (sLock)
                {
                    for (;;)
                    {
                        long now = System.Environment.TickCount64;
                        if (sQueue.Count > 0 && sQueue[0].Due <= now)
                            break;
                        Monitor.Wait(sLock, sQueue.Count > 0 ? (int)(sQueue[0].Due - now) : Timeout.Infinite);
                    }
                    action = sQueue[0].Action;
                    sQueue.RemoveAt(0);
                }
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Crash(ex);
                }
            }
        }

        /// <summary>
        /// An exception escaping to the UI thread would end the app on a phone; here it is logged
        /// and kept for the host to show, and the UI thread goes on.
        /// </summary>
        static void Crash(Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            Log.Error("AndroidRuntime", "FATAL EXCEPTION: main\n{0}", ex);
            lock (Crashes)
                Crashes.Add(ex.GetType().FullName + ": " + ex.Message);
        }

        /// <summary>
        /// Runs a function on the UI thread after everything posted before it, and waits for it.
        /// </summary>
        internal static T Run<T>(Func<T> func)
        {
            if (OnUiThread)
                return func();
            T result = default(T);
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        Crash(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            return result;
        }

        internal static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        #endregion

        #region Activities

        /// <summary>
        /// The activity the user sees: the topmost one that is not finishing.
        /// </summary>
        internal static Activity Top
        {
            get
            {
                for (int i = Stack.Count - 1; i >= 0; i--)
                    if (!Stack[i].mFinishing)
                        return Stack[i];
                return null;
            }
        }

        internal static void StartActivity(Intent intent)
        {
            Post(() => DoStart(intent));
        }

        internal static void Finish(Activity activity)
        {
            Post(() => DoFinish(activity));
        }

        /// <summary>
        /// What the launcher does: starts the MainLauncher activity unless the app is running.
        /// </summary>
        internal static void Launch()
        {
            Type main = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>() != null && t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
            Post(() =>
            {
                if (Stack.Count == 0)
                    DoStart(new Intent("android.intent.action.MAIN").SetClass(Application, main).SetFlags(ActivityFlags.NewTask));
            });
        }

        /// <summary>
        /// Turns the device: the configuration changes and the visible activity is rebuilt.
        /// </summary>
        internal static void Rotate()
        {
            Post(() =>
            {
                Configuration config = Resources.Configuration;
                config.Orientation = Landscape ? Orientation.Portrait : Orientation.Landscape;
                Activity top = Top;
                if (top != null && top.mLevel == Activity.Resumed)
                    Relaunch(top, Activity.Resumed);
            });
        }

        static void DoStart(Intent intent)
        {
            Type type = Resolve(intent);
            if (type == null)
            {
                Log.Info("ActivityManager", "No activity of the app handles {0}; handed to the system", intent);
                return;
            }
            ActivityAttribute attribute = type.GetCustomAttribute<ActivityAttribute>();
            LaunchMode mode = attribute != null ? attribute.LaunchMode : LaunchMode.Multiple;
            Activity top = Top;
            Activity target = null;
            if (mode == LaunchMode.SingleTask || (intent.Flags & ActivityFlags.ClearTop) != 0)
                target = Stack.LastOrDefault(a => !a.mFinishing && a.GetType() == type);
            else if (mode == LaunchMode.SingleTop && top != null && top.GetType() == type)
                target = top;
            if (target != null)
            {
                // Everything above the existing instance is cleared; a standard activity is
                // itself replaced by a new instance.
                foreach (Activity above in Stack.Skip(Stack.IndexOf(target) + 1))
                    above.mFinishing = true;
                if (mode == LaunchMode.Multiple)
                {
                    target.mFinishing = true;
                    target = null;
                }
            }
            if (top != null && top.mLevel == Activity.Resumed)
                top.MoveTo(Activity.Started);
            if (target != null)
                Bring(target, intent);
            else
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Attach(intent, null);
                Stack.Add(activity);
                activity.MoveTo(Activity.Resumed);
            }
            Settle();
        }

        static void DoFinish(Activity activity)
        {
            if (!Stack.Contains(activity))
                return;
            activity.mFinishing = true;
            if (activity.mLevel == Activity.Resumed)
                activity.MoveTo(Activity.Started);
            Settle();
        }

        /// <summary>
        /// Resumes the top activity, then stops the hidden ones and destroys the finishing ones
        /// and those without history.
        /// </summary>
        static void Settle()
        {
            Activity top = Top;
            if (top != null && top.mLevel != Activity.Resumed)
                top = Bring(top, null);
            foreach (Activity activity in Stack.ToArray())
            {
                if (activity == top)
                    continue;
                ActivityAttribute attribute = activity.GetType().GetCustomAttribute<ActivityAttribute>();
                if (activity.mFinishing || (attribute != null && attribute.NoHistory))
                {
                    activity.mFinishing = true;
                    activity.MoveTo(Activity.Destroyed);
                    Stack.Remove(activity);
                }
                else
                    activity.MoveTo(Activity.Created);
            }
        }

        /// <summary>
        /// Brings an existing activity to the front, delivering the intent through OnNewIntent. A
        /// stopped activity made under another orientation is rebuilt first.
        /// </summary>
        static Activity Bring(Activity activity, Intent intent)
        {
            if (activity.mLevel < Activity.Resumed && activity.mOrientation != Resources.Configuration.Orientation)
                activity = Relaunch(activity, Activity.Started);
            activity.MoveTo(Activity.Started);
            if (intent != null)
                activity.PerformNewIntent(intent);
            activity.MoveTo(Activity.Resumed);
            return activity;
        }

        /// <summary>
        /// A configuration change: pause, stop, retain, destroy, then a new instance of the same
        /// activity with the same intent and the retained object.
        /// </summary>
        static Activity Relaunch(Activity old, int level)
        {
            int index = Stack.IndexOf(old);
            old.MoveTo(Activity.Created);
            Java.Lang.Object retained = old.OnRetainNonConfigurationInstance();
            old.MoveTo(Activity.Destroyed);
            var fresh = (Activity)Activator.CreateInstance(old.GetType());
            fresh.Attach(old.Intent, retained);
            Stack[index] = fresh;
            fresh.MoveTo(level);
            return fresh;
        }

        /// <summary>
        /// An explicit intent names its activity; otherwise the app's intent filters are matched
        /// by action and data (scheme, host, path pattern). A filter without data matches only
        /// intents without data.
        /// </summary>
        static Type Resolve(Intent intent)
        {
            if (intent.mComponent != null)
                return intent.mComponent;
            foreach (Type type in App.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t)))
            {
                foreach (IntentFilterAttribute filter in type.GetCustomAttributes<IntentFilterAttribute>())
                {
                    if (filter.Actions.Contains(intent.Action) && Matches(filter, intent.Data))
                        return type;
                }
            }
            return null;
        }

        static bool Matches(IntentFilterAttribute filter, Android.Net.Uri data)
        {
            if (filter.DataScheme == null)
                return data == null;
            if (data == null || data.Scheme != filter.DataScheme)
                return false;
            if (filter.DataHost != null && filter.DataHost != "*" && filter.DataHost != data.Host)
                return false;
            // The attribute holds the manifest's escaping ("\\." for a literal dot); unescaped
            // once it is a regular expression.
            if (filter.DataPathPattern != null)
                return data.Path != null && Regex.IsMatch(data.Path, "^(?:" + filter.DataPathPattern.Replace("\\\\", "\\") + ")$");
            return true;
        }

        #endregion
    }
}
