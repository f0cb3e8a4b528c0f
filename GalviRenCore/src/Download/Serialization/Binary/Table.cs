using System;
using System.Collections;
using System.Collections.Generic;

namespace GalviRen.Core.Download.Serialization.Binary
{
    /// <summary>
    /// Represents a table that allows an item to be retrieved by its index.
    /// When an item is added to the table and the table already contains
    /// the item, its existing index is returned.
    /// </summary>
    internal class Table : IEnumerable<string>
    {
        /// <summary>
        /// Represents the internal list that manages the items stored in the
        /// table.
        /// </summary>
        private readonly List<string> mInternalList;

        /// <summary>
        /// Represents the internal table that is used to determine if a value has
        /// already been appended to the table.
        /// </summary>
        private readonly Dictionary<string, int> mInternalTable;

        /// <summary>
        /// Initializes a new instance of the <see cref="Table"/> class.
        /// </summary>
        public Table()
            : this(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Table"/> class.
        /// </summary>
        /// <param name="capacity">
        /// The initial capacity of the table.
        /// </param>
        public Table(
            int capacity)
        {
            // This constructor gives the dictionary no comparer, so it uses default case-sensitive
            // string equality, while the other constructors use OrdinalIgnoreCase.
            mInternalList = new List<string>(capacity);
            mInternalTable = new Dictionary<string, int>(capacity);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Table"/> class.
        /// </summary>
        /// <param name="comparer">
        /// The object with which strings will be compared.
        /// </param>
        public Table(IEqualityComparer<string> comparer)
        {
            mInternalList = new List<string>();
            mInternalTable = new Dictionary<string, int>(comparer);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Table"/> class.
        /// </summary>
        /// <param name="capacity">
        /// The initial capacity of the table.
        /// </param>
        /// <param name="comparer">
        /// The object with which strings will be compared.
        /// </param>
        public Table(int capacity, IEqualityComparer<string> comparer)
        {
            // With OrdinalIgnoreCase, names that differ only in case map to a single index.
            mInternalList = new List<string>(capacity);
            mInternalTable = new Dictionary<string, int>(capacity, comparer);
        }

        /// <summary>
        /// Gets the number of items stored in the table.
        /// </summary>
        public int Count
        {
            get { return mInternalList.Count; }
        }

        /// <summary>
        /// Adds an entry to the table so that it can be retrieved by its
        /// index.  If the table already contains the item, then its existing
        /// index is returned.
        /// </summary>
        /// <param name="entry">
        /// The entry to append to the table.
        /// </param>
        /// <returns>
        /// The one-based index of the item.
        /// </returns>
        public int Add(string entry)
        {
            // Indexes are one-based, so zero never names an entry and callers can treat values of
            // zero or less as "none".
            int resultIndex;

            // Update the table as necessary.
            if (!mInternalTable.TryGetValue(entry, out resultIndex))
            {
                mInternalList.Add(entry);
                // The list count after the add is the new item's one-based index; the first item
                // gets 1.
                resultIndex = mInternalList.Count;
                mInternalTable.Add(entry, resultIndex);
            }

            // Return the index.
            return resultIndex;
        }

        /// <summary>
        /// Retrieves the item at the specified index.
        /// </summary>
        /// <param name="index">
        /// The one-based index of the item.
        /// </param>
        /// <returns>
        /// The item that was stored at the specified index.
        /// </returns>
        public string Get(int index)
        {
            // Index 0 or an index above Count throws ArgumentOutOfRangeException from the list.
            return mInternalList[index - 1];
        }

        /// <summary>
        /// Retrieves an enumerator that can be used to enumerate the items
        /// stored within the table.
        /// </summary>
        /// <returns>
        /// The generic enumerator for strings.
        /// </returns>
        public IEnumerator<string> GetEnumerator()
        {
            return mInternalList.GetEnumerator();
        }

        /// <summary>
        /// Retrieves an enumerator that can be used to enumerate the items
        /// stored within the table.
        /// </summary>
        /// <returns>
        /// The non-generic enumerator.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return mInternalList.GetEnumerator();
        }

    } // class
} // namespace
