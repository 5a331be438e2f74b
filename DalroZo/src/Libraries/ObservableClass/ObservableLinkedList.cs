/*
 * Extends the framework linked list with index access and collection-change notifications so that
 * WPF item controls can bind to it. Index-based members walk the nodes from First, so each costs
 * time in proportion to the index. The add and remove members hide the base ones with new and
 * raise a Reset event after the base change; only the indexer setter raises Replace, carrying the
 * new value, the old value and the index. Calls made through a LinkedList<T>-typed reference bind
 * to the base members and raise nothing. Insert and RemoveAt check the index first, then reach the
 * node through NodeAt.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
namespace DalroZo.Libraries.ObservableClass
{
    public class ObservableLinkedList<T> : LinkedList<T>, INotifyCollectionChanged,IList<T>
    {
      
        public T this[int index]
        {
            // ElementAt walks the sequence and throws ArgumentOutOfRangeException for an index
            // outside 0 to Count-1.
            get => this.ElementAt(index);

            set
            {
                // An index at or past Count gives a null node, so the setter changes nothing and
                // raises no event.
                LinkedListNode<T> nodeToSet = NodeAt(index);

                if (nodeToSet != null)
                {
                    T oldValue = nodeToSet.Value;
                    nodeToSet.Value = value;
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Replace, value, oldValue, index));
                }
            }
        }

        /// <summary>
        /// Reads and writes through the IList view go to the public indexer.
        /// </summary>
        T IList<T>.this[int index] { get => this[index] ; set => this[index] = value; }
       

        public void Insert(int index, T item)
        {
            if (index < 0 || index > Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            // Example: with [a, b, c], Insert(3, x) appends to give [a, b, c, x], while Insert(1,
            // x) finds b and puts x before it, giving [a, x, b, c].
            if (index == Count) // If the index is the end of the list, add the item to the end
            {
                AddLast(item);
            }
            else
            {

                LinkedListNode<T> nodeToReplace = NodeAt(index);

                if (nodeToReplace != null)
                {
                    // This goes through the hiding AddBefore, so listeners get a Reset rather than
                    // an Add with an index.
                    AddBefore(nodeToReplace, item); 
                }
            }
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            LinkedListNode<T> nodeToRemove = NodeAt(index);

            if (nodeToRemove != null)
            {
                Remove(nodeToRemove);
            }
        }
        /// <summary>
        /// Steps index times from First and returns null if the list ends first. Index 0 returns
        /// First, which is null on an empty list.
        /// </summary>
        private LinkedListNode<T> NodeAt(int index)
        {
            LinkedListNode<T> currentNode = First;
            for (int i = 0; i < index && currentNode != null; i++)
            {
                currentNode = currentNode.Next;
            }

            return currentNode;
        }
        public int IndexOf(T item)
        {
            LinkedListNode<T> currentNode = First;
            int index = 0;

            while (currentNode != null)
            {
                // EqualityComparer<T>.Default handles null values, and the first match wins, so a
                // duplicated value reports its lowest index.
                if (EqualityComparer<T>.Default.Equals(currentNode.Value, item))
                    return index;

                currentNode = currentNode.Next;
                index++;
            }
            // A missing item gives -1, as IList callers expect.
            return -1;
        }
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Reset tells listeners to reread the whole list, so no item or index is passed with it.
        /// </summary>
        public new void Add(T item)
        {
            base.AddLast(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public new void AddLast(T item)
        {
            base.AddLast(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public new void AddAfter(LinkedListNode<T> node, T item)
        {
            base.AddAfter(node, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public new void AddBefore(LinkedListNode<T> node, T item)
        {
            base.AddBefore(node, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public new void AddFirst(T item)
        {
            base.AddFirst(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public new Boolean Remove(T item)
        {
            // A null item is removed only when the list holds a null value; otherwise false.
            if(item != null || Contains(item))
            {
                Boolean result = base.Remove(item);
                if (result)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }

                return result;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The base call throws for a null node or for a node of another list, and then no event is
        /// raised.
        /// </summary>
        public new void Remove(LinkedListNode<T> item)
        {

            
                base.Remove(item);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
          
            
        }

        /// <summary>
        /// On an empty list First is null, so reading its Value throws before the list changes.
        /// </summary>
        public new void RemoveFirst()
        {
            var old = this.First.Value;
            base.RemoveFirst();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public new void RemoveLast()
        {
            var old = this.Last.Value;
            base.RemoveLast();
            
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
