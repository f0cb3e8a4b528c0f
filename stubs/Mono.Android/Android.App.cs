// Stands in for the Android platform: activities, the application, dialogs and the attributes
// that declare activities and their intent filters.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool NoHistory { get; set; }
        public bool FinishOnTaskLaunch { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPattern { get; set; }
        public string DataMimeType { get; set; }
    }

    public enum Result
    {
        Ok = -1
    }

    public class Application : Context
    {
        /// <summary>
        /// The application context.
        /// </summary>
        public static Context Context
        {
            get { return Device.Application; }
        }
    }

    /// <summary>
    /// The context an activity wraps (its BaseContext): not an activity, so starting an
    /// activity from it needs the NewTask flag.
    /// </summary>
    internal sealed class ContextImpl : Context
    {
    }

    public class Activity : Context
    {
        // Lifecycle levels: an activity moves up and down through them one step at a time.
        internal const int Destroyed = 0, Created = 1, Started = 2, Resumed = 3;

        internal int mLevel;
        internal bool mFinishing;
        internal Orientation mOrientation;
        internal View mContent;
        internal Menu mOptionsMenu;
        internal bool mOptionsMenuOpen;
        internal Menu mContextMenu;
        internal AlertDialog mDialog;
        Java.Lang.Object mRetained;
        Context mBase;

        internal void Attach(Intent intent, Java.Lang.Object retained)
        {
            Intent = intent;
            mRetained = retained;
            mBase = new ContextImpl();
            mOrientation = Resources.Configuration.Orientation;
        }

        /// <summary>
        /// Runs the lifecycle callbacks in Android's order up or down to a level. An activity
        /// that finishes in OnCreate goes no further up.
        /// </summary>
        internal void MoveTo(int level)
        {
            while (mLevel < level && !(mFinishing && mLevel >= Created))
            {
                mLevel++;
                if (mLevel == Created)
                    OnCreate(null);
                else if (mLevel == Resumed)
                    OnResume();
            }
            while (mLevel > level)
            {
                if (mLevel == Resumed)
                {
                    mOptionsMenuOpen = false;
                    mContextMenu = null;
                    OnPause();
                }
                else if (mLevel == Created)
                    OnDestroy();
                mLevel--;
            }
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        public Intent Intent { get; set; }

        public Context BaseContext
        {
            get { return mBase; }
        }

        public MenuInflater MenuInflater
        {
            get { return new MenuInflater(this); }
        }

        public Java.Lang.Object LastNonConfigurationInstance
        {
            get { return mRetained; }
        }

        public override void StartActivity(Intent intent)
        {
            Device.StartActivity(intent);
        }

        public void SetContentView(int layoutResId)
        {
            mContent = new LayoutInflater(this).Inflate(layoutResId, null);
        }

        public void SetContentView(View view)
        {
            mContent = view;
        }

        public View FindViewById(int id)
        {
            return mContent != null ? mContent.FindViewById(id) : null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public void RunOnUiThread(Action action)
        {
            if (Device.OnUiThread)
                action();
            else
                Device.Post(action);
        }

        /// <summary>
        /// The menu is built again (OnCreateOptionsMenu) the next time it is shown.
        /// </summary>
        public void InvalidateOptionsMenu()
        {
            mOptionsMenu = null;
            mOptionsMenuOpen = false;
        }

        public void RegisterForContextMenu(View view)
        {
            view.mContextMenuActivity = this;
        }

        public void SetResult(Result resultCode)
        {
        }

        /// <summary>
        /// Takes effect on the UI thread after the current message, as on Android.
        /// </summary>
        public void Finish()
        {
            mFinishing = true;
            Device.Finish(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual Java.Lang.Object OnRetainNonConfigurationInstance()
        {
            return null;
        }

        #region Menus

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnMenuOpened(int featureId, IMenu menu)
        {
            return true;
        }

        /// <summary>
        /// An item nobody handled starts its intent, if it has one.
        /// </summary>
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            Intent intent = ((MenuItem)item).mIntent;
            if (intent == null)
                return false;
            StartActivity(intent);
            return true;
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item)
        {
            return false;
        }

        /// <summary>
        /// The menu key: the options menu is built once, then prepared each time it is shown.
        /// Returns null when the activity shows no menu.
        /// </summary>
        internal Menu ShowOptionsMenu()
        {
            if (mOptionsMenu == null)
            {
                var menu = new Menu(null);
                if (!OnCreateOptionsMenu(menu))
                    return null;
                mOptionsMenu = menu;
            }
            Menu shown = mOptionsMenu;
            if (!OnPrepareOptionsMenu(shown) || !OnMenuOpened(0, shown) || shown.mItems.Count == 0)
                return null;
            mOptionsMenuOpen = true;
            return shown;
        }

        internal void SelectOptionsItem(MenuItem item)
        {
            mOptionsMenuOpen = false;
            OnMenuItemSelected(0, item);
        }

        /// <summary>
        /// A long press on a view registered for a context menu. Returns the menu if it has items.
        /// </summary>
        internal Menu ShowContextMenu(View view, IContextMenuContextMenuInfo menuInfo)
        {
            if (view.mContextMenuActivity != this)
                return null;
            var menu = new Menu(menuInfo);
            OnCreateContextMenu(menu, view, menuInfo);
            mContextMenu = menu.mItems.Count > 0 ? menu : null;
            return mContextMenu;
        }

        internal void SelectContextItem(MenuItem item)
        {
            mContextMenu = null;
            OnContextItemSelected(item);
        }

        #endregion
    }

    public class ListActivity : Activity
    {
        ListView mList;

        /// <summary>
        /// Made the content view when first asked for, as ListActivity does without a layout.
        /// </summary>
        public ListView ListView
        {
            get
            {
                if (mList == null)
                {
                    mList = new ListView(this);
                    SetContentView(mList);
                }
                return mList;
            }
        }

        public IListAdapter ListAdapter
        {
            get { return mList != null ? mList.Adapter : null; }
            set { ListView.Adapter = value; }
        }

        protected virtual void OnListItemClick(ListView l, View v, int position, long id)
        {
        }

        /// <summary>
        /// A tap on a row; rows the adapter disables do nothing.
        /// </summary>
        internal void ClickRow(int position)
        {
            ListView list = ListView;
            if (list.Adapter.IsEnabled(position))
                OnListItemClick(list, list.mChildren[position], position, list.Adapter.GetItemId(position));
        }

        internal Menu LongPressRow(int position)
        {
            ListView list = ListView;
            var info = new AdapterView.AdapterContextMenuInfo(position);
            return ShowContextMenu(list, info);
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        internal string mTitle;
        internal string mMessage;
        internal string mPositiveText;
        internal EventHandler<DialogClickEventArgs> mPositiveHandler;
        internal Activity mOwner;

        /// <summary>
        /// The positive button: the dialog is dismissed and the handler called.
        /// </summary>
        internal void ClickPositive()
        {
            mOwner.mDialog = null;
            if (mPositiveHandler != null)
                mPositiveHandler(this, new DialogClickEventArgs());
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog mDialog = new AlertDialog();

            public Builder(Context context)
            {
                mDialog.mOwner = (Activity)context;
            }

            public Builder SetTitle(string title)
            {
                mDialog.mTitle = title;
                return this;
            }

            public Builder SetIcon(int iconId)
            {
                return this;
            }

            public Builder SetMessage(string message)
            {
                mDialog.mMessage = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                mDialog.mPositiveText = text;
                mDialog.mPositiveHandler = handler;
                return this;
            }

            public AlertDialog Show()
            {
                // As on Android, a dialog needs its activity's window, which a destroyed one no
                // longer has.
                if (mDialog.mOwner.mLevel == Activity.Destroyed)
                    throw new InvalidOperationException("Unable to add window: is your activity running?");
                mDialog.mOwner.mDialog = mDialog;
                return mDialog;
            }
        }
    }
}
