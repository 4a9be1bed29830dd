/*
 * An item-change-tracking collection with a settable Name label, used to name groups such as the
 * scene and device lists.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Homeboy.Shared.Helpers
{
    public class NamedObservableCollection<T> : FullyObservableCollection<T> where T : INotifyPropertyChanged
    {
        public string Name { get; set; }

        /// <summary>
        /// The base parameterless constructor still runs, so CollectionChanged is wired.
        /// </summary>
        public NamedObservableCollection(string name)
        {
            Name = name;
        }

        public NamedObservableCollection(string name, IEnumerable<T> items) : base(items)
        {
            Name = name;
        }

        public bool HasItems
        {
            get { return (Count != 0); }
        }
    }
}
