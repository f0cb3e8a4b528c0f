// Stands in for the Android platform: the widgets, the list view and its adapters, and the web
// view.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TextView : View
    {
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // A null attribute set throws here, while Android's TextView accepts null; the same
            // holds for ImageView and ProgressBar.
            Text = Resources.GetText(attrs.GetAttributeValue(AndroidNamespace, "text")) ?? "";
        }

        public string Text { get; set; }
    }

    public class ImageView : View
    {
        internal Bitmap mBitmap;

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            string src = attrs.GetAttributeValue(AndroidNamespace, "src");
            if (src != null)
                mBitmap = BitmapFactory.DecodeResource(Resources, Resources.GetIdentifier(src), null);
        }

        public void SetImageBitmap(Bitmap bm)
        {
            mBitmap = bm;
        }
    }

    /// <summary>
    /// Progress is kept between 0 and Max, as Android clamps it.
    /// </summary>
    public class ProgressBar : View
    {
        int mProgress;
        int mMax = 100;

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            string max = attrs.GetAttributeValue(AndroidNamespace, "max");
            if (max != null)
                Max = int.Parse(max);
        }

        public int Progress
        {
            get { return mProgress; }
            set { mProgress = Math.Max(0, Math.Min(value, mMax)); }
        }

        public int Max
        {
            get { return mMax; }
            set
            {
                mMax = Math.Max(0, value);
                if (mProgress > mMax)
                    mProgress = mMax;
            }
        }
    }

    public interface IListAdapter : IDisposable
    {
        int Count { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        bool IsEnabled(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action DataSetChanged;

        public abstract int Count { get; }

        public virtual int ViewTypeCount
        {
            get { return 1; }
        }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public virtual int GetItemViewType(int position)
        {
            return 0;
        }

        public virtual bool IsEnabled(int position)
        {
            return true;
        }

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            if (DataSetChanged != null)
                DataSetChanged();
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context)
        {
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(int position)
            {
                Position = position;
            }

            public int Position;
        }
    }

    /// <summary>
    /// Its children are the rows, one a position, made by the adapter whenever it is set or its
    /// data changes; the old rows are handed back to it as convertView by view type.
    /// </summary>
    public class ListView : AdapterView
    {
        IListAdapter mAdapter;

        internal ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter
        {
            get { return mAdapter; }
            set
            {
                if (mAdapter is BaseAdapter)
                    ((BaseAdapter)mAdapter).DataSetChanged -= Fill;
                mAdapter = value;
                if (mAdapter is BaseAdapter)
                    ((BaseAdapter)mAdapter).DataSetChanged += Fill;
                Fill();
            }
        }

        void Fill()
        {
            var scrap = new List<View>(mChildren);
            mChildren.Clear();
            if (mAdapter == null)
                return;
            // Every position gets its row at once, where Android's ListView makes rows only for
            // the visible positions, at its next layout.
            for (int position = 0; position < mAdapter.Count; position++)
            {
                int type = mAdapter.GetItemViewType(position);
                View convertView = scrap.FirstOrDefault(v => v.mItemViewType == type);
                scrap.Remove(convertView);
                View row = mAdapter.GetView(position, convertView, this);
                row.mItemViewType = type;
                mChildren.Add(row);
            }
        }
    }
}

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }
    }

    /// <summary>
    /// Shows a page by its URL; a link tap goes to the client first, and the view loads the link
    /// only if the client does not take it.
    /// </summary>
    public class WebView : View
    {
        internal string mUrl;
        WebViewClient mClient;

        public WebView(Context context) : base(context)
        {
        }

        public void SetWebViewClient(WebViewClient client)
        {
            mClient = client;
        }

        public void LoadUrl(string url)
        {
            // Only the URL is kept and nothing is fetched or drawn, unlike Android's WebView,
            // which loads the page.
            mUrl = url;
        }

        internal void ClickLink(string url)
        {
            // With no client the link loads in this view, while Android's WebView without a client
            // asks the activity manager to pick a handler for the URL.
            if (mClient == null || !mClient.ShouldOverrideUrlLoading(this, url))
                LoadUrl(url);
        }

        /// <summary>
        /// The links of a page bundled in the assets, as written in their href attributes.
        /// </summary>
        internal string[] Links()
        {
            const string assetPrefix = "file:///android_asset/";
            if (mUrl == null || !mUrl.StartsWith(assetPrefix))
                return new string[0];
            string page;
            using (var reader = new StreamReader(Context.Assets.Open(mUrl.Substring(assetPrefix.Length))))
                page = reader.ReadToEnd();
            return Regex.Matches(page, "href\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }
    }
}
