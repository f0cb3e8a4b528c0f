/*
 * Flattens the groups of row items into one list and builds a view per row from each item's
 * ViewType. GetView dispatches to one builder per type. On first use, each builder creates its row
 * view and a holder that caches the child views; it reuses both when Android passes back a
 * recycled view. Image rows decode their bitmap once per path into mImageCache, which lives until
 * Dispose releases every cached bitmap. DeleteItem removes both the model folder on disk and the
 * row, then refreshes the list.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using Android.Graphics;
using Environment = Android.OS.Environment;

namespace FenriVex
{
    public class ModelListAdapter : BaseAdapter
    {
        Context mContext;
        List<IListViewGroupItem> mItems;
        /// <summary>
        /// Keyed by image path; entries may be null, which Dispose skips.
        /// </summary>
        private Dictionary<string, Bitmap> mImageCache = new Dictionary<string, Bitmap>();

        public ModelListAdapter(Context ctx, ListViewGroup[] items)
        {
            mContext = ctx;

            // Group order is kept, so rows appear in the order ModelListActivity built the groups.
            mItems = new List<IListViewGroupItem>();
            foreach (var group in items)
            {
                foreach (var item in group.Items)
                {
                    mItems.Add(item);
                }
            }
        }

        /// <summary>
        /// For a user row the Url is the scene file: .../DWContent/Car/Data/Scene.Scene.js gives
        /// .../Car/Data, whose parent .../Car is deleted recursively together with its image.
        /// </summary>
        public void DeleteItem(int itemID)
        {
            //  get sceneFile path, or image file path:
            string path = mItems[itemID].Url;

            //  get directory path of asset:
            string sceneDir = System.IO.Path.GetDirectoryName(path);

            //  delete asset directory:
            var root = Directory.GetParent(sceneDir);
            root.Delete(true);

            //  remove from memory:
            mItems.RemoveAt(itemID);
            // Later positions shift down by one after RemoveAt; the notification makes the
            // ListView requery Count and its views.
            NotifyDataSetChanged();
        }

        public bool IsItemDeletable(int itemID)
        {
            return mItems[itemID].IsDeletable;
        }

        /// <summary>
        /// Android expects each type to lie between 0 and ViewTypeCount - 1 so it can keep one
        /// recycle pool per type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = mItems[position];
            return (int)item.ViewType;
        }

        public override int ViewTypeCount
        {
            get 
            {
                // One per row layout that the switch in GetView builds: header, image, horizontal
                // text and vertical text.
                return 4;
            }
        }

        public override int Count
        {
            get 
            {
                return mItems.Count;
            }
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the id, so ids change when an earlier row is deleted.
            return position;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Callers use GetModelInfo instead, which returns the managed item.
            return null;
        }

        public IListViewGroupItem GetModelInfo(int position)
        {
            return mItems[position];
        }
        
        private View GetHeaderView(View convertView, HeaderListViewGroupItem item)
        {
            HeaderViewHolder viewHolder = null;

            if (convertView == null)
            {
                convertView = new HeaderListViewItem(mContext);
                // Header can't be selected.
                convertView.Enabled = false; 
                viewHolder = new HeaderViewHolder();
                viewHolder.TextView = convertView.FindViewById<TextView>(Resource.Id.header_view_text_view);
                // Storing the holder in Tag lets a recycled view skip the FindViewById lookups.
                convertView.Tag = viewHolder;
            }
            else
            {
                // The cast holds because Android passes back only views created for the same view
                // type.
                viewHolder = (HeaderViewHolder)convertView.Tag;
            }

            viewHolder.TextView.Text = item.Text;

            return convertView;
        }

        private View GetImageTextView(View convertView, ImageTextViewGroupItem item)
        {
            ImageViewHolder viewHolder = null;

            if (convertView == null)
            {
                convertView = new ImageTextListViewItem(mContext);

                viewHolder = new ImageViewHolder();
                viewHolder.TextView = convertView.FindViewById<TextView>(Resource.Id.image_text_view_text_view);
                viewHolder.ImageView = convertView.FindViewById<ImageView>(Resource.Id.image_text_view_image_view);
                convertView.Tag = viewHolder;
            }
            else
            {
                viewHolder = (ImageViewHolder)convertView.Tag;
            }

            viewHolder.TextView.Text = item.Text;

            Bitmap bitmap;
            // The first use of a path decodes the bitmap and caches it; later rows and recycled
            // views reuse the same Bitmap, so scrolling a model back into view does no decoding.
            if (!mImageCache.TryGetValue(item.Image, out bitmap))
            {
                using (var stream = GetImgStream(item.Image))
                {
                    bitmap = BitmapFactory.DecodeStream(stream);
                }
                mImageCache.Add(item.Image, bitmap);
            }
            viewHolder.ImageView.SetImageBitmap(bitmap);

            return convertView;
        }

        /// <summary>
        /// Paths under the documents folder are user files, null when the model has no image;
        /// everything else is read from assets.
        /// </summary>
        private Stream GetImgStream(string path)
        {
            // The prefix test uses the same documents path that ModelListActivity used to build
            // user image paths, so the two must stay in step.
            if (path.StartsWith(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments)))
            {
                return File.Exists(path) ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read) : null;
            }
            else
            {
                return mContext.Assets.Open(path);
            }
        }

        private View GetHorizontalTextView(View convertView, HorizontalTextViewGroupItem item)
        {
            HorizontalTextViewHolder viewHolder = null;

            if (convertView == null)
            {
                convertView = new HorizontalTextListViewItem(mContext);

                viewHolder = new HorizontalTextViewHolder();
                viewHolder.LHSTextView = convertView.FindViewById<TextView>(Resource.Id.horizontal_text_view_left_text_view);
                viewHolder.RHSTextView = convertView.FindViewById<TextView>(Resource.Id.horizontal_text_view_right_text_view);
                convertView.Tag = viewHolder;
            }
            else
            {
                viewHolder = (HorizontalTextViewHolder)convertView.Tag;
            }

            viewHolder.LHSTextView.Text = item.LeftText;
            viewHolder.RHSTextView.Text = item.RightText;

            return convertView;
        }

        private View GetVerticalTextView(View convertView, VerticalTextViewGroupItem item)
        {
            VerticalTextViewHolder viewHolder = null;

            if (convertView == null)
            {
                convertView = new VerticalTextListViewItem(mContext);

                viewHolder = new VerticalTextViewHolder();

                viewHolder.UpperTextView = convertView.FindViewById<TextView>(Resource.Id.vertical_text_view_upper_text_view);
                viewHolder.LowerTextView = convertView.FindViewById<TextView>(Resource.Id.vertical_text_view_lower_text_view);
                convertView.Tag = viewHolder;
            }
            else
            {
                viewHolder = (VerticalTextViewHolder)convertView.Tag;
            }

            viewHolder.UpperTextView.Text = item.UpperText;
            viewHolder.LowerTextView.Text = item.LowerText;

            return convertView;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The item's type picks both the builder and the cast; an item whose ViewType doesn't
            // match its class would throw InvalidCastException.
            ListViewItemID itemViewType = (ListViewItemID)GetItemViewType(position);
            IListViewGroupItem item = mItems[position];

            switch (itemViewType)
            {
                case ListViewItemID.HEADER:
                    convertView = GetHeaderView(convertView, (HeaderListViewGroupItem)item);
                    // Header rows are also made non-clickable here and reported disabled by
                    // IsEnabled, so they never raise item clicks.
                    convertView.Enabled = false;
                    convertView.Clickable = false;
                    break;
                case ListViewItemID.IMAGE_VIEW:
                    convertView = GetImageTextView(convertView, (ImageTextViewGroupItem)item);
                    break;
                case ListViewItemID.HORIZONTAL_TEXT:
                    convertView = GetHorizontalTextView(convertView, (HorizontalTextViewGroupItem)item);
                    break;
                case ListViewItemID.VERTICAL_TEXT:
                    convertView = GetVerticalTextView(convertView, (VerticalTextViewGroupItem)item);
                    break;
            }
            
            return convertView;
        }

        public override bool IsEnabled(int position)
        {
            ListViewItemID itemViewType = (ListViewItemID)GetItemViewType(position);

            // Tells the ListView that headers can't be tapped or selected; other rows defer to the
            // base answer.
            if (itemViewType == ListViewItemID.HEADER)
            { return false; }

            return base.IsEnabled(position);
        }
        
        protected override void Dispose(bool disposing)
        {
            // Bitmaps hold native memory, so they are released here rather than left to garbage
            // collection; ModelListActivity disposes the old adapter before replacing it.
            foreach (Bitmap bitmap in mImageCache.Values)
            {
                if (bitmap != null)
                    bitmap.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Holders extend Java.Lang.Object because View.Tag only accepts Java objects.
    /// </summary>
    public class HeaderViewHolder : Java.Lang.Object
    {
        public TextView TextView;
    }

    public class ImageViewHolder : Java.Lang.Object
    {
        public TextView TextView;
        public ImageView ImageView;
    }

    public class HorizontalTextViewHolder : Java.Lang.Object
    {
        public TextView LHSTextView;
        public TextView RHSTextView;
    }

    public class VerticalTextViewHolder : Java.Lang.Object
    {
        public TextView UpperTextView;
        public TextView LowerTextView;
    }
}
