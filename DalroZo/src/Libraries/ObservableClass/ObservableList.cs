using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DalroZo.Libraries.ObservableClass
{
    /// <summary>
    /// A list that raises CollectionChanged with detailed Add, Remove and Replace actions plus
    /// simpler Add, Remove and Clear events.
    /// </summary>
    public class ObservableList<T> : List<T>, INotifyCollectionChanged, IList<T>
    {
        public ObservableList(T[] values)
        {
            // Adding through the new Add raises an event per item, though no handler can be
            // attached yet during construction.
            foreach(var item in values)
            {
                this.Add(item);
            }
        }
        public ObservableList()
        {

        }
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event EventHandler AddEvent;//Add Remove Clear event
        public event EventHandler RemoveEvent;
        public event EventHandler ClearEvent;
        /// <summary>
        /// Raises Reset, which also fires ClearEvent.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        /// <summary>
        /// The Base methods change the list without any notification; call RefreshUI afterwards so
        /// bound views catch up.
        /// </summary>
        public void BaseClear()
        {
            base.Clear();
        }
        public void BaseAdd(T item)
        {
            base.Add(item);
        }
        public void BaseRemove(T item)
        {
            base.Remove(item);
        }
        public void RefreshUI()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public new void Add(T item)
        {
            base.Add(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public new void AddLast(T item)
        {
            // Append the item to the end of the list
            this.Add(item);
        }

        // Add an item after a specific node
        public new void AddAfter(T node, T newNode)
        {
            // If node is absent IndexOf gives -1 and this throws, as AddBefore does.
            int index = this.IndexOf(node);
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(node));
            this.Insert(index + 1, newNode);
        }

        // Add an item before a specific node
        public new void AddBefore(T node, T newNode)
        {
            // If node is absent IndexOf gives -1 and Insert throws.
            int index = this.IndexOf(node);
            this.Insert(index, newNode);
        }

        // Add an item at the beginning of the list
        public new void AddFirst(T Node)
        {
            this.Insert(0, Node);
        }

        // remove Item of the List 
        public new bool Remove(T item)
        {
            int index = IndexOf(item);
            bool result = base.Remove(item);
            if (result)
            {
                // The Remove event carries the index WPF requires; with duplicates only the first
                // match is removed.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            }
            return result;
        }

        // remove first item of the List 
        public new void RemoveFirst()
        {
            // Throws on an empty list; with duplicates this removes the first equal item, which is
            // the item at index 0.
            T item = this[0];
            this.Remove(item);
        }

        // remove last item of the List 
        public new void RemoveLast()
        {
            this.RemoveAt(Count - 1);
        }

        // remove Index to remove an item of the List 
        public new void RemoveAt(int index)
        {
            T item = this[index];
            base.RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }
        public new T this[int index]
        {
            get => base[index];
            set
            {

                var old = base[index];
                base[index] = value;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,value,old,index));
            }
        }



        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Raise the CollectionChanged event
            // notify that the collection has changed
            CollectionChanged?.Invoke(this, e);

            // These simpler events fire after CollectionChanged and only for Add, Remove and
            // Reset; Replace raises none of them.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddEvent?.Invoke(this, e);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveEvent?.Invoke(this, e);
                    break;
                case  NotifyCollectionChangedAction.Reset:
                    ClearEvent?.Invoke(this, e);
                    break;
               
            }
        }
    }
}
