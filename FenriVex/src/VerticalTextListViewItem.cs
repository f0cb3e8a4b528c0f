/*
 * Row view that inflates the ModelVerticalListViewItem layout into itself, giving ModelListAdapter
 * its upper/lower two-text row; mInflater is ready because the base Initialize runs first.
 */
using Android.Content;
using Android.Util;
using Android.Views;

namespace FenriVex
{
    public class VerticalTextListViewItem : ListViewItemBase
    {
        public VerticalTextListViewItem(Context ctx) : base(ctx)
        {
        }

        public VerticalTextListViewItem(Context ctx, IAttributeSet attrs) : base(ctx, attrs)
        {
        }

        protected override void Initialize(Context ctx)
        {
            base.Initialize(ctx);

            mInflater.Inflate(Resource.Layout.ModelVerticalListViewItem, this);
        }
    }
}
