// Stands in for the Android platform: views, layout inflation, menus, touch events and the
// pinch gesture detector.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4
    }

    public class View : Java.Lang.Object
    {
        internal const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        internal Activity mContextMenuActivity;
        internal int mItemViewType;
        IOnTouchListener mTouchListener;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public View(Context context)
        {
            Context = context;
            Id = -1;
            Enabled = true;
        }

        /// <summary>
        /// Reads the attributes every view has: id, visibility, and a match_parent size, which is
        /// the screen's.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs == null)
                return;
            string id = attrs.GetAttributeValue(AndroidNamespace, "id");
            if (id != null)
                Id = Resources.GetIdentifier(id);
            string visibility = attrs.GetAttributeValue(AndroidNamespace, "visibility");
            if (visibility != null)
                Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
            if (IsMatchParent(attrs.GetAttributeValue(AndroidNamespace, "layout_width")))
                Width = Device.ScreenWidth;
            if (IsMatchParent(attrs.GetAttributeValue(AndroidNamespace, "layout_height")))
                Height = Device.ScreenHeight;
        }

        static bool IsMatchParent(string size)
        {
            return size == "match_parent" || size == "fill_parent";
        }

        public Context Context { get; }

        public Resources Resources
        {
            get { return Context.Resources; }
        }

        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public bool Enabled { get; set; }
        public bool Clickable { get; set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }

        public View FindViewById(int id)
        {
            return FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            mTouchListener = l;
        }

        /// <summary>
        /// An enabled view with a touch listener gives it the event; true if it was consumed.
        /// </summary>
        internal virtual bool DispatchTouchEvent(MotionEvent e)
        {
            return mTouchListener != null && Enabled && mTouchListener.OnTouch(this, e);
        }
    }

    public abstract class ViewGroup : View
    {
        internal readonly List<View> mChildren = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal void AddView(View child)
        {
            mChildren.Add(child);
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (View child in mChildren)
            {
                View found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The visible children, topmost (last) first, get the event before the group itself.
        /// </summary>
        internal override bool DispatchTouchEvent(MotionEvent e)
        {
            for (int i = mChildren.Count - 1; i >= 0; i--)
            {
                if (mChildren[i].Visibility == ViewStates.Visible && mChildren[i].DispatchTouchEvent(e))
                    return true;
            }
            return base.DispatchTouchEvent(e);
        }
    }

    /// <summary>
    /// The attributes of one layout element.
    /// </summary>
    internal class XmlAttributeSet : IAttributeSet
    {
        readonly XElement mElement;

        public XmlAttributeSet(XElement element)
        {
            mElement = element;
        }

        public string GetAttributeValue(string namespaceUri, string name)
        {
            return (string)mElement.Attribute(XName.Get(name, namespaceUri ?? ""));
        }
    }

    /// <summary>
    /// Builds views from a layout file: each element is a view class (a short name of the
    /// platform's widgets, or a full class name of the app's own), made through its (Context,
    /// IAttributeSet) constructor; child elements are added to it.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context mContext;

        internal LayoutInflater(Context context)
        {
            mContext = context;
        }

        public View Inflate(int resource, ViewGroup root)
        {
            View view = Create(XDocument.Load(mContext.Resources.GetFilePath(resource)).Root);
            if (root == null)
                return view;
            root.AddView(view);
            return root;
        }

        View Create(XElement element)
        {
            string name = element.Name.LocalName;
            Type type = name.Contains(".")
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                : new[] { "Android.Widget.", "Android.Webkit.", "Android.Views." }.Select(p => typeof(View).Assembly.GetType(p + name)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new InvalidOperationException("Layout names an unknown view class " + name);
            var view = (View)Activator.CreateInstance(type, mContext, new XmlAttributeSet(element));
            foreach (XElement child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }

    #region Menus

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
        IMenuItem SetIntent(Intent intent);
        IMenuItem SetEnabled(bool enabled);
    }

    /// <summary>
    /// An options or context menu: its items in order, and for a context menu its header and
    /// the information about what was long-pressed.
    /// </summary>
    internal class Menu : Java.Lang.Object, IContextMenu
    {
        internal readonly List<MenuItem> mItems = new List<MenuItem>();
        internal string mHeaderTitle;
        readonly IContextMenuContextMenuInfo mMenuInfo;

        internal Menu(IContextMenuContextMenuInfo menuInfo)
        {
            mMenuInfo = menuInfo;
        }

        public IMenuItem FindItem(int id)
        {
            return mItems.FirstOrDefault(i => i.ItemId == id);
        }

        public IContextMenu SetHeaderTitle(string title)
        {
            mHeaderTitle = title;
            return this;
        }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, title, mMenuInfo);
            mItems.Add(item);
            return item;
        }
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal readonly string mTitle;
        internal bool mEnabled = true;
        internal Intent mIntent;

        internal MenuItem(int itemId, string title, IContextMenuContextMenuInfo menuInfo)
        {
            ItemId = itemId;
            mTitle = title;
            MenuInfo = menuInfo;
        }

        public int ItemId { get; }

        public IContextMenuContextMenuInfo MenuInfo { get; }

        public IMenuItem SetIntent(Intent intent)
        {
            mIntent = intent;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            mEnabled = enabled;
            return this;
        }
    }

    /// <summary>
    /// Adds the items of a menu file (id and title of each item element) to a menu.
    /// </summary>
    public class MenuInflater : Java.Lang.Object
    {
        readonly Context mContext;

        internal MenuInflater(Context context)
        {
            mContext = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            Resources resources = mContext.Resources;
            XName id = XName.Get("id", View.AndroidNamespace);
            XName title = XName.Get("title", View.AndroidNamespace);
            foreach (XElement item in XDocument.Load(resources.GetFilePath(menuRes)).Root.Elements("item"))
                ((Menu)menu).Add(0, resources.GetIdentifier((string)item.Attribute(id)), 0, resources.GetText((string)item.Attribute(title)));
        }
    }

    #endregion

    #region Touch

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        PointerDown = 5,
        PointerUp = 6
    }

    /// <summary>
    /// One touch event: its action (for a second finger going down or up the pointer index is
    /// in the bits above the low byte) and the position of each finger on the screen.
    /// </summary>
    public class MotionEvent : Java.Lang.Object
    {
        readonly float[] mX;
        readonly float[] mY;

        internal MotionEvent(MotionEventActions action, float[] x, float[] y)
        {
            Action = action;
            mX = x;
            mY = y;
        }

        public MotionEventActions Action { get; }

        public float GetX()
        {
            return mX[0];
        }

        public float GetY()
        {
            return mY[0];
        }

        internal int PointerCount
        {
            get { return mX.Length; }
        }

        internal float GetX(int pointerIndex)
        {
            return mX[pointerIndex];
        }

        internal float GetY(int pointerIndex)
        {
            return mY[pointerIndex];
        }
    }

    /// <summary>
    /// Turns two-finger events into a pinch: it begins when the second finger goes down, scales
    /// on each move of both fingers, and ends when a finger goes up. The span is the distance
    /// between the two fingers.
    /// </summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        readonly IOnScaleGestureListener mListener;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
            mListener = listener;
        }

        public bool IsInProgress { get; private set; }

        public float CurrentSpan { get; private set; }

        public bool OnTouchEvent(MotionEvent e)
        {
            var action = (MotionEventActions)((int)e.Action & 0xff);
            if (e.PointerCount >= 2)
            {
                float dx = e.GetX(1) - e.GetX(0);
                float dy = e.GetY(1) - e.GetY(0);
                CurrentSpan = (float)Math.Sqrt(dx * dx + dy * dy);
            }
            if (action == MotionEventActions.PointerDown && e.PointerCount == 2)
                IsInProgress = mListener.OnScaleBegin(this);
            else if (action == MotionEventActions.Move && IsInProgress)
                mListener.OnScale(this);
            else if ((action == MotionEventActions.PointerUp || action == MotionEventActions.Up) && IsInProgress)
            {
                mListener.OnScaleEnd(this);
                IsInProgress = false;
            }
            return true;
        }
    }

    #endregion
}
