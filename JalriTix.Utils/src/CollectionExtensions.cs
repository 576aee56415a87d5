using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalriTix.Utils
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The list's items, in order, as a collection that WPF bindings follow.
        /// </summary>
        public static ObservableCollection<T> Convert<T>(this List<T> list)
        {
            return new ObservableCollection<T>(list);
        }
    }
}
