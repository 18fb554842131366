/*
 * Copies any sequence into a new ObservableCollection in the same order, so WPF bindings get
 * change notices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NotaryArchiveUI.Extensions
{
    public static class ObservableCollectionExtension
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
