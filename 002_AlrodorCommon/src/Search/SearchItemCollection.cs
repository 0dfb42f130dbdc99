/*
 * Holds search items in a CollectionBase list and finds them by position, by Guid, or by a text
 * key that matches either an item's name or its Id's string form, ignoring case under the current
 * culture. Both lookups walk the list in order and return the first match, or null if there is
 * none. Add uses the text lookup to reject null items and names that are already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Alrodor.Common.Search
{
    public sealed class SearchItemCollection : CollectionBase, IEnumerable<ISearchItem>
    {
 
        public SearchItemCollection() {}
 
        public ISearchItem this[int index]
        {
            get { return (ISearchItem)List[index]; }
            set { List[index] = value; }
        }

        public ISearchItem this[Guid id]
        {
            get
            {
                ISearchItem searchItem = null;
                try
                {
                    // This foreach binds to the public typed GetEnumerator below, which hides the
                    // base non-generic one; any exception during the scan, such as a null entry,
                    // makes the result null.
                    foreach (ISearchItem item in this)
                    {
                        if (id.Equals(item.Id))
                        {
                            searchItem = item;
                            break;
                        }
                    }
                }
                catch { searchItem = null; }
                return searchItem;
            }
        }

  
        public ISearchItem this[string key]
        {
            get
            {
                if (key == null) throw new ArgumentNullException("key");
                ISearchItem searchItem = null;
                try
                {
                    foreach (ISearchItem item in this)
                    {
                        // Names and Id strings are tested on each item in turn, so if a key equals
                        // one item's name and another item's Id text, the item earlier in the list
                        // wins.
                        if (key.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase) ||
                            key.Equals(item.Id.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            searchItem = item;
                            break;
                        }
                    }
                }
                catch { searchItem = null; }
                return searchItem;
            }
        }
 
        public int Add(ISearchItem value)
        {
            if (value == null) throw new ArgumentNullException("value");

            // A null Name reaches the string indexer and throws ArgumentNullException. Insert and
            // the int setter skip this check, so names are unique only among items added through
            // Add.
            if (this[value.Name] != null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture,
                        "Duplicate name '{0}'.  Item names must be unique.", value.Name)
                        );
            }
            return List.Add(value);
        }
        public void CopyTo(ISearchItem[] array, int index)
        {
            List.CopyTo(array, index);
        }
        public int IndexOf(ISearchItem value)
        {
            return List.IndexOf(value);
        }
        public void Insert(int index, ISearchItem value)
        {
            List.Insert(index, value);
        }
        public void Remove(ISearchItem value)
        {
            List.Remove(value);
        }
        public bool Contains(ISearchItem value)
        {
            return List.Contains(value);
        }
 

        public new IEnumerator<ISearchItem> GetEnumerator()
        {
            foreach (ISearchItem item in InnerList)
            {
                yield return item;
            }
        }

    }

}
