using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace FenriVex
{
    /// <summary>
    /// Provides a custom list view item that contains a text box
    /// and an image box vertically aligned with each other
    /// </summary>
    public class ImageTextViewGroupItem : IListViewGroupItem
    {
        /// <summary>
        /// Creates a new item with an image and a text box with vertical
        /// text alignment
        /// </summary>
        /// <param name="text">The text that will be created in the textview.</param>
        /// <param name="image">The URL for the image to create in the imageview.</param>
        /// <param name="url">The URL for the scene that will load when the item is touched/clicked.</param>
        public ImageTextViewGroupItem(string text, string image, string url)
        {
            // The view type picks the image-and-text row layout in the list adapter; changing it
            // changes how this item is drawn.
            ViewType = ListViewItemID.IMAGE_VIEW;
            Text = text;
            Image = image;
            Url = url;
            // Items are deletable unless a caller turns this off after construction.
            IsDeletable = true;
        }

        /// <summary>
        /// Gets or Sets whether the item is deletable
        /// </summary>
        public bool IsDeletable { get; set; }

        /// <summary>
        /// Gets or Sets the image for the list item
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Gets or Sets the text for the list item
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or Sets the URL for the list item
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or Sets the View Type for the item
        /// </summary>
        public ListViewItemID ViewType { get; set; }
    }
}
