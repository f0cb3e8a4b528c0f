/*
 * Row view that inflates the ModelHorizontalListViewItem layout into itself, giving
 * ModelListAdapter its two-text row; mInflater is ready because the base Initialize runs first.
 */
using Android.Content;
using Android.Util;
using Android.Views;

namespace FenriVex
{
    public class HorizontalTextListViewItem : ListViewItemBase
    {
        public HorizontalTextListViewItem(Context ctx) : base(ctx)
        {
        }

        public HorizontalTextListViewItem(Context ctx, IAttributeSet attrs) : base(ctx, attrs)
        {
        }

        protected override void Initialize(Context ctx)
        {
            base.Initialize(ctx);

            mInflater.Inflate(Resource.Layout.ModelHorizontalListViewItem, this);
        }
    }
}
