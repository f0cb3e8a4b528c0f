/*
 * Base for the list row views. Each row is a LinearLayout whose constructors call the virtual
 * Initialize, which stores the context and fetches the layout inflater. Subclasses override
 * Initialize, call the base first so mInflater is set, then inflate their own layout into
 * themselves. HeaderListViewItem and ImageTextListViewItem are two such rows.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace FenriVex
{
    public abstract class ListViewItemBase : LinearLayout
    {
        protected Context mContext;
        protected LayoutInflater mInflater;

        public ListViewItemBase(Context ctx) : base(ctx)
        {
            // This virtual call runs the subclass override before the subclass constructor body;
            // the overrides here only need base state, so that is enough.
            Initialize(ctx);
        }

        public ListViewItemBase(Context ctx, IAttributeSet attrs) : base(ctx, attrs)
        {
            Initialize(ctx);
        }

        protected virtual void Initialize(Context ctx)
        {
            mContext = ctx;
            mInflater = (LayoutInflater)mContext.GetSystemService("layout_inflater");
        }
    }

    public class HeaderListViewItem : ListViewItemBase
    {
        public HeaderListViewItem(Context ctx) : base(ctx)
        {
        }

        public HeaderListViewItem(Context ctx, IAttributeSet attrs) : base(ctx, attrs)
        {
        }

        protected override void Initialize(Context ctx)
        {
            base.Initialize(ctx);

            mInflater.Inflate(Resource.Layout.ListHeaderViewItem, this);
        }
    }

    public class ImageTextListViewItem : ListViewItemBase
    {
        public ImageTextListViewItem(Context ctx) : base(ctx)
        {
        }

        public ImageTextListViewItem(Context ctx, IAttributeSet attrs) : base(ctx, attrs)
        {
        }

        protected override void Initialize(Context ctx)
        {
            base.Initialize(ctx);
            
            mInflater.Inflate(Resource.Layout.ModelImageListViewItem, this);
        }
    }
}
