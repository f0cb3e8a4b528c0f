/*
 * Defines the items of the grouped model list. Each group keeps the caller's list with a header
 * item inserted at its front, and each item reports a view type, a URL and a deletable flag. The
 * adapter flattens every group's Items into one list and picks each row's layout by view type.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

using System.Collections.Generic;

namespace FenriVex
{
    /// <summary>
    /// Values 0 to 3 serve as adapter view types and must stay below the adapter's ViewTypeCount of
    /// 4.
    /// </summary>
    public enum ListViewItemID 
    {
        HEADER = 0,
        IMAGE_VIEW = 1,
        HORIZONTAL_TEXT = 2,
        VERTICAL_TEXT = 3
    }

    public class ListViewGroup
    {


		#region Object Fields

		List<IListViewGroupItem> mItems;

		#endregion

		/// <summary>
		/// Inserts the header into the caller's list itself, so the list passed in gains an extra
		/// first element.
		/// </summary>
		public ListViewGroup(string header, List<IListViewGroupItem> items)
        {
            // The caller's list is kept, not copied, so later changes to it show in Items and
            // Count.
            mItems = items;
            mItems.Insert(0, new HeaderListViewGroupItem(header));
        }
        
        /// <summary>
        /// Count includes the inserted header, so a group built from two models reports 3.
        /// </summary>
        public int Count
        {
            get
            {
                return mItems.Count;
            }
        }

        public List<IListViewGroupItem> Items
        {
            get
            {
                return mItems;
            }
        }

        /// <summary>
        /// Returns a copy of the items.
        /// </summary>
        public IListViewGroupItem[] ItemArray
        {
            get
            {
                return mItems.ToArray();
            }
        }
    }

    public interface IListViewGroupItem
    {
        ListViewItemID ViewType { get; set; }
        string Url { get; set; }
        bool IsDeletable { get; set; }
    }

    public class HeaderListViewGroupItem : IListViewGroupItem
    {
        public HeaderListViewGroupItem(string headerText)
        {
            Text = headerText;
            ViewType = ListViewItemID.HEADER;
            IsDeletable = false;
        }

        public string Text { get; set; }

        public string Url { get; set; }

        public bool IsDeletable { get; set; }

        public ListViewItemID ViewType { get; set; }
    }
}
