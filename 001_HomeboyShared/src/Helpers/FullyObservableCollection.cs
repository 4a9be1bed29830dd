/*
 * An ObservableCollection that also reports property changes inside its items, not only adds and
 * removes. It listens to its own CollectionChanged to subscribe to each arriving item's
 * PropertyChanged and unsubscribe from each leaving one. When an item changes, the collection
 * re-raises that change as its own and then fires ItemChanged with the item and its current index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Homeboy.Shared.Helpers
{
    public class FullyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public delegate void ItemChangedEventHandler(object sender, T item, int index);

        public event ItemChangedEventHandler ItemChanged
        {
            add
            {
                // A handler already in the invocation list is ignored, because delegate equality
                // compares target and method, so subscribing twice still fires once per change.
                if (itemChanged == null ||
                    itemChanged.GetInvocationList().Contains(value) == false)
                {
                    itemChanged += value;
                }
            }
            remove
            {
                itemChanged -= value;
            }
        }

        public FullyObservableCollection()
                : base()
        {
            CollectionChanged += ItemCollectionChanged;
        }

        public FullyObservableCollection(IEnumerable<T> collection)
                : base(collection)
        {
            CollectionChanged += ItemCollectionChanged;

            // The base constructor copies these items in without raising CollectionChanged, so
            // they have to be hooked here by hand.
            foreach (var item in collection)
            {
                item.PropertyChanged += ItemPropertyChanged;
            }
        }

        private event ItemChangedEventHandler itemChanged;


        public void ItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e != null)
            {
                if (e.OldItems != null)
                {
                    // For Replace and Move, both lists are filled, and a moved item appears in
                    // both; unhooking before hooking leaves each item subscribed exactly once.
                    foreach (T item in e.OldItems)
                    {
                        item.PropertyChanged -= ItemPropertyChanged;
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (T item in e.NewItems)
                    {
                        item.PropertyChanged += ItemPropertyChanged;
                    }
                }
            }
        }

        public void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raises the item's arguments on the collection, so listeners see the item's
            // property name as a change on the collection.
            base.OnPropertyChanged(e);

            var item = (T)sender;

            if (itemChanged != null)
            {
                // IndexOf is a linear search and gives -1 if the item is no longer in the
                // collection.
                itemChanged(this, item, base.IndexOf(item));
            }
        }

        public bool HasItems
        {
            get
            {
                if (this.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
