/*
 * Makes an ObservableCollection whose change notifications pass through two DispatchEvent objects.
 * The raising methods fire those objects in place of the base events, and the event accessors
 * register handlers with them, so listeners are reached only through DispatchEvent.Fire. AddRange
 * adds many items with a single set of notifications instead of one per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;

namespace CoreSystem.Collections
{
    /// <summary>
    /// Диспатчевая реализация ObservableCollection
    /// </summary>
    public class DispatchedObservableCollection<TItem>
            : ObservableCollection<TItem>
    {
        private DispatchEvent collectionChanged = new DispatchEvent();
        private DispatchEvent propertyChanged   = new DispatchEvent();

        public DispatchedObservableCollection()
        {
        }
        public DispatchedObservableCollection(List<TItem> list)
            : base(list)
        {
        }
        /// <summary>
        /// Нет необходимости
        /// </summary>
        public DispatchedObservableCollection(Dispatcher dispatcher)
        {
        }
        /// <summary>
        /// Диспатчевый вызов OnCollectionChanged
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            collectionChanged.Fire(this, e);
        }
        /// <summary>
        /// Диспатчевый вызов OnPropertyChanged
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            propertyChanged.Fire(this, e);
        }
        /// <summary>
        /// Возможность из вне использовать отключение CollectionChanged
        /// </summary> 
        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { collectionChanged.Add(value); }
            remove { collectionChanged.Remove(value); }
        }        
        protected override event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged.Add(value); }
            remove { propertyChanged.Remove(value);  }
        }

        public DispatchedObservableCollection<TItem> AddRange(IEnumerable<TItem> elements)
        {
            if ( elements == null)
                throw new ArgumentNullException("collection");

            foreach (var element in elements)
            {
                // Adding to Items, the inner list, raises nothing per item, so n items cause one
                // Reset instead of n Add notifications.
                Items.Add(element);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            // "Item[]" is the indexer's property name that bindings watch; the Reset that follows
            // tells listeners to re-read the whole list.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            // Returns the collection so that calls can be chained.
            return this;
        }
    }
}
