using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace FenriVex
{
    /// <summary>
    /// Provides a custom list item that has two text boxes stacked vertically
    /// within one entire list item
    /// </summary>
    public class VerticalTextViewGroupItem : IListViewGroupItem
    {
        /// <summary>
        /// Stored but not read anywhere in this class; the item keeps the context alive as long as
        /// the item lives.
        /// </summary>
        private Context mContext;

        /// <summary>
        /// Creates a new list item with two text boxes with
        /// a vertical text alignment
        /// </summary>
        /// <param name="ctx">The context the item belongs to.</param>
        /// <param name="upperText">The text that will be placed into the top textbox.</param>
        /// <param name="lowerText">The text that will be placed into the lower textbox.</param>
        /// <param name="url">The URL for the scene that will loaded when the item is touched/clicked.</param>
        public VerticalTextViewGroupItem(Context ctx, string upperText, string lowerText, string url = "")
        {
            mContext = ctx;
            // The view type selects the stacked two-line row layout in the list adapter.
            ViewType = ListViewItemID.VERTICAL_TEXT;
            UpperText = upperText;
            LowerText = lowerText;
            Url = url;
            // Deletable by default, like the other list item kinds.
            IsDeletable = true;
        }

        /// <summary>
        /// Gets or Sets whether the item is deletable
        /// </summary>
        public bool IsDeletable { get; set; }

        /// <summary>
        /// Gets or Sets the text for the upper text box
        /// </summary>
        public string UpperText { get; set; }

        /// <summary>
        /// Gets or Sets the text for the lower text box
        /// </summary>
        public string LowerText { get; set; }

        /// <summary>
        /// Gets or Sets the URL to load when the item is touched/clicked
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or Sets the View Type for the item
        /// </summary>
        public ListViewItemID ViewType { get; set; }
    }
}
