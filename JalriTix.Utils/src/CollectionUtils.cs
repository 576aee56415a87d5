using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalriTix.Utils
{
    public static class CollectionUtils
    {
        /// <summary>
        /// The items, in order, as a collection that WPF bindings follow.
        /// </summary>
        public static ObservableCollection<T> Convert<T>(IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }
    }
}
