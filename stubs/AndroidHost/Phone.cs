// The start (host): plays the phone for the app running on the Android stand-in. It delivers
// the user's input (taps, presses, menu picks, touches, turning the device) and reads the
// screen, one command a line; it holds no app logic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using OpenTK.Platform.Android;

namespace AndroidHost
{
    /// <summary>
    /// Commands: launch · view &lt;uri&gt; · screen · tap &lt;row&gt; · longpress &lt;row&gt; ·
    /// choose &lt;title&gt; · menu · menu &lt;title&gt; · ok · link &lt;url&gt; · drag x1 y1 x2 y2 ·
    /// doubletap x y · pinch &lt;span1&gt; &lt;span2&gt; · rotate · snapshot &lt;file.png&gt; ·
    /// wait [ms] · quit. Each command is echoed as "&gt; command"; errors start with "error:",
    /// and exceptions the app let escape are shown as "crash:" lines.
    /// </summary>
    public class Phone
    {
        readonly TextWriter mOutput;

        /// <summary>
        /// Loads the app (FenriVex.dll, Resources/ and Assets/) from this program's folder and
        /// gives it its files folder, as a phone gives every app one.
        /// </summary>
        public Phone(TextWriter output)
        {
            mOutput = output;
            Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
            string folder = AppContext.BaseDirectory;
            Device.Start(Assembly.LoadFrom(System.IO.Path.Combine(folder, "FenriVex.dll")), folder);
        }

        public bool Quit { get; private set; }

        public void Execute(string commandLine)
        {
            string line = commandLine.Trim();
            if (line.Length == 0)
                return;
            mOutput.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                Print(Run(command, argument));
            }
            catch (Exception ex)
            {
                Print("error: " + ex.Message);
            }
            lock (Device.Crashes)
            {
                foreach (string crash in Device.Crashes)
                    Print("crash: " + crash);
                Device.Crashes.Clear();
            }
            mOutput.Flush();
        }

        void Print(string text)
        {
            if (!string.IsNullOrEmpty(text))
                mOutput.WriteLine(text);
        }

        string Run(string command, string argument)
        {
            float[] n = new[] { "drag", "doubletap", "pinch", "wait" }.Contains(command)
                ? argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray()
                : null;
            switch (command)
            {
                case "launch":
                    Device.Launch();
                    return null;
                case "view":
                    Device.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(argument)).SetFlags(ActivityFlags.NewTask));
                    return null;
                case "screen":
                    return Device.Run(Screen);
                case "tap":
                    return OnList((list, row) => list.ClickRow(row), argument);
                case "longpress":
                    return OnList((list, row) => Describe("contextmenu: ", list.LongPressRow(row)), argument);
                case "choose":
                    return OnTop(top =>
                    {
                        MenuItem item = top.mContextMenu != null ? top.mContextMenu.mItems.FirstOrDefault(i => i.mTitle == argument) : null;
                        if (item == null)
                            return "error: no context menu item " + argument;
                        top.SelectContextItem(item);
                        return null;
                    });
                case "menu":
                    return OnTop(top =>
                    {
                        Menu menu = top.ShowOptionsMenu();
                        if (argument.Length == 0)
                            return Describe("menu: ", menu);
                        MenuItem item = menu != null ? menu.mItems.FirstOrDefault(i => i.mTitle == argument) : null;
                        if (item == null || !item.mEnabled)
                            return "error: no enabled menu item " + argument;
                        top.SelectOptionsItem(item);
                        return null;
                    });
                case "ok":
                    return OnTop(top =>
                    {
                        if (top.mDialog == null)
                            return "error: no dialog";
                        top.mDialog.ClickPositive();
                        return null;
                    });
                case "link":
                    return OnTop(top =>
                    {
                        Android.Webkit.WebView web = Find<Android.Webkit.WebView>(top.mContent);
                        if (web == null)
                            return "error: no web view";
                        if (!web.Links().Contains(argument))
                            return "error: no such link on the page";
                        web.ClickLink(argument);
                        return null;
                    });
                case "drag":
                    Touch(MotionEventActions.Down, n[0], n[1]);
                    for (int step = 1; step <= 10; step++)
                        Touch(MotionEventActions.Move, n[0] + (n[2] - n[0]) * step / 10, n[1] + (n[3] - n[1]) * step / 10);
                    return Touch(MotionEventActions.Up, n[2], n[3]);
                case "doubletap":
                    Touch(MotionEventActions.Down, n[0], n[1]);
                    Touch(MotionEventActions.Up, n[0], n[1]);
                    Thread.Sleep(100);
                    Touch(MotionEventActions.Down, n[0], n[1]);
                    return Touch(MotionEventActions.Up, n[0], n[1]);
                case "pinch":
                    return Pinch(n[0], n[1]);
                case "rotate":
                    Device.Rotate();
                    return null;
                case "snapshot":
                    return OnTop(top =>
                    {
                        AndroidGameView view = Find<AndroidGameView>(top.mContent);
                        Bitmap frame = view != null ? view.ReadFrame() : null;
                        if (frame == null)
                            return "error: no frame";
                        string size = frame.Width + "x" + frame.Height;
                        using (frame)
                        using (var file = File.Create(argument))
                            frame.Compress(Bitmap.CompressFormat.Png, 100, file);
                        return "snapshot: " + argument + " " + size;
                    });
                case "wait":
                    Thread.Sleep(n.Length > 0 ? (int)n[0] : 1500);
                    Device.Run(() => { });
                    return null;
                case "quit":
                    Quit = true;
                    return null;
                default:
                    return "error: unknown command " + command;
            }
        }

        static string OnTop(Func<Activity, string> action)
        {
            return Device.Run(() => Device.Top == null ? "error: no activity" : action(Device.Top));
        }

        static string OnList(Func<ListActivity, int, string> action, string argument)
        {
            int row = int.Parse(argument);
            return OnTop(top =>
            {
                var list = top as ListActivity;
                if (list == null || list.ListView.Adapter == null || row < 0 || row >= list.ListView.mChildren.Count)
                    return "error: no row " + row;
                return action(list, row);
            });
        }

        static string OnList(Action<ListActivity, int> action, string argument)
        {
            return OnList((list, row) => { action(list, row); return null; }, argument);
        }

        /// <summary>
        /// One touch event, given to the top activity's views; each pointer is an x, y pair.
        /// </summary>
        static string Touch(MotionEventActions action, params float[] pointers)
        {
            float[] x = pointers.Where((v, i) => i % 2 == 0).ToArray();
            float[] y = pointers.Where((v, i) => i % 2 == 1).ToArray();
            return OnTop(top =>
            {
                if (top.mContent == null)
                    return "error: no view";
                top.mContent.DispatchTouchEvent(new MotionEvent(action, x, y));
                return null;
            });
        }

        /// <summary>
        /// Two fingers level across the middle of the screen, going from one span to the other.
        /// </summary>
        static string Pinch(float from, float to)
        {
            float cx = Device.ScreenWidth / 2f, cy = Device.ScreenHeight / 2f;
            var secondDown = (MotionEventActions)((int)MotionEventActions.PointerDown | 1 << 8);
            var secondUp = (MotionEventActions)((int)MotionEventActions.PointerUp | 1 << 8);
            Touch(MotionEventActions.Down, cx - from / 2, cy);
            Touch(secondDown, cx - from / 2, cy, cx + from / 2, cy);
            for (int step = 1; step <= 10; step++)
            {
                float span = from + (to - from) * step / 10;
                Touch(MotionEventActions.Move, cx - span / 2, cy, cx + span / 2, cy);
            }
            Touch(secondUp, cx - to / 2, cy, cx + to / 2, cy);
            return Touch(MotionEventActions.Up, cx - to / 2, cy);
        }

        static T Find<T>(View view) where T : View
        {
            if (view is T)
                return (T)view;
            var group = view as ViewGroup;
            return group == null ? null : group.mChildren.Select(Find<T>).FirstOrDefault(v => v != null);
        }

        static string Describe(string prefix, Menu menu)
        {
            if (menu == null)
                return prefix + "none";
            string items = string.Join(", ", menu.mItems.Select(i => i.mTitle + (i.mEnabled ? " (enabled)" : " (disabled)")));
            return prefix + (menu.mHeaderTitle != null ? menu.mHeaderTitle + ": " : "") + items;
        }

        /// <summary>
        /// The top activity and what it shows: views with an id, list rows, web page and its
        /// links, an open menu, a dialog.
        /// </summary>
        static string Screen()
        {
            Activity top = Device.Top;
            if (top == null)
                return "activity: none";
            var lines = new List<string>
            {
                "activity: " + top.GetType().FullName,
                "orientation: " + (Device.Landscape ? "landscape " : "portrait ") + Device.ScreenWidth + "x" + Device.ScreenHeight
            };
            if (top.mContent != null)
                Walk(top.mContent, lines);
            if (top.mOptionsMenuOpen && top.mOptionsMenu != null)
                lines.Add(Describe("menu: ", top.mOptionsMenu));
            if (top.mContextMenu != null)
                lines.Add(Describe("contextmenu: ", top.mContextMenu));
            if (top.mDialog != null)
                lines.Add("dialog: " + top.mDialog.mTitle + ": " + top.mDialog.mMessage + " [" + top.mDialog.mPositiveText + "]");
            return string.Join(Environment.NewLine, lines);
        }

        static void Walk(View view, List<string> lines)
        {
            string name = view.Id != -1 ? view.Resources.GetResourceEntryName(view.Id) : null;
            if (name != null)
                lines.Add("view " + name + Details(view));
            if (view is ListView)
            {
                List<View> rows = ((ListView)view).mChildren;
                for (int i = 0; i < rows.Count; i++)
                    lines.Add("row " + i + ": " + RowText(rows[i]));
            }
            else if (view is Android.Webkit.WebView)
            {
                var web = (Android.Webkit.WebView)view;
                lines.Add("webview: " + web.mUrl);
                lines.AddRange(web.Links().Select(link => "link: " + link));
            }
            else if (view is ViewGroup)
            {
                foreach (View child in ((ViewGroup)view).mChildren)
                    Walk(child, lines);
            }
        }

        static string Details(View view)
        {
            string text = "";
            if (view is TextView)
                text += " \"" + ((TextView)view).Text + "\"";
            text += " " + view.Visibility.ToString().ToLowerInvariant();
            if (view is ProgressBar)
                text += " progress " + ((ProgressBar)view).Progress + "/" + ((ProgressBar)view).Max;
            if (view is ImageView && ((ImageView)view).mBitmap != null)
                text += " image " + ((ImageView)view).mBitmap.Width + "x" + ((ImageView)view).mBitmap.Height;
            if (view is AndroidGameView)
                text += ((AndroidGameView)view).HasSurface ? " surface " + view.Width + "x" + view.Height : " no surface";
            return text;
        }

        /// <summary>
        /// The texts of a row's views, and the size of its image if it shows one.
        /// </summary>
        static string RowText(View row)
        {
            var parts = new List<string>();
            var ordered = new List<View>();
            Collect(row, ordered);
            foreach (View view in ordered)
            {
                if (view is TextView && !string.IsNullOrEmpty(((TextView)view).Text))
                    parts.Add(((TextView)view).Text);
            }
            string text = string.Join(" | ", parts);
            foreach (ImageView image in ordered.OfType<ImageView>().Where(i => i.mBitmap != null))
                text += " [image " + image.mBitmap.Width + "x" + image.mBitmap.Height + "]";
            return text;
        }

        static void Collect(View view, List<View> views)
        {
            views.Add(view);
            if (view is ViewGroup)
                foreach (View child in ((ViewGroup)view).mChildren)
                    Collect(child, views);
        }
    }
}
