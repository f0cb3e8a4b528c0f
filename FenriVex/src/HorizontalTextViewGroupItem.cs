using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace FenriVex
{
    /// <summary>
    /// Provides a custom list view item that will contain a pair of text boxes
    /// </summary>
    public class HorizontalTextViewGroupItem : IListViewGroupItem
    {
        /// <summary>
        /// Creates a new custom list view item
        /// </summary>
        /// <param name="lhsText">The text that will be placed into the left hand box.</param>
        /// <param name="rhsText">The text that will be placed into the right hand box.</param>
        /// <param name="url">The URL associated with the list item.</param>
        public HorizontalTextViewGroupItem(string lhsText, string rhsText, string url = "")
        {
            // The view type tells the list adapter which row layout to inflate for this item, so
            // it must match the horizontal text layout.
            ViewType = ListViewItemID.HORIZONTAL_TEXT;
            LeftText = lhsText;
            RightText = rhsText;
            Url = url;
            // New items can be deleted by default; callers clear this for entries that must stay
            // in the list, such as samples.
            IsDeletable = true;
        }

        /// <summary>
        /// Gets or Sets whether the list item is deletable
        /// </summary>
        public bool IsDeletable { get; set; }

        /// <summary>
        /// Gets or Sets the scene URL
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or Sets the text for the left hand box
        /// </summary>
        public string LeftText { get; set; }

        /// <summary>
        /// Gets or Sets The text for the right hand box
        /// </summary>
        public string RightText { get; set; }

        /// <summary>
        /// Gets or Sets the View Type for the item
        /// </summary>
        public ListViewItemID ViewType { get; set; }
    }
}
