/*
 * Fetches item statuses one at a time from a queue keyed by item ID. AddItem and AddList fill the
 * queue and, when no fetch is running, call ProcessItems. ProcessItems removes the front item and
 * starts GetItemStatusAsync without awaiting it; that method's finally block clears the current
 * item and calls ProcessItems again, so the queue drains as a chain. ProcessingStarted fires when
 * a run begins and ProcessingCompleted when ProcessItems finds the queue empty. Every queue change
 * and every current-item handoff happens under a lock on the queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Homeboy.Shared.Helpers;

namespace Homeboy.Shared.Services
{
    public class ItemStatusUpdateService : IItemStatusUpdateService
    {
        public event EventHandler ProcessingStarted;
        public event EventHandler ProcessingCompleted;

        /// <summary>
        /// Null means no fetch is in flight; callers check it before calling ProcessItems, so only
        /// one item is fetched at a time.
        /// </summary>
        private IUpdatableStatusItem _itemBeingProcessed = null;
        private bool _isProcessing = false;


        public bool IsProcessing
        {
            get { return _isProcessing; }
        }

        public int QueueSize
        {
            get { return queue.Count; }
        }

        public string CurrentItemBeingProcessed
        {
            get
            {
                if (_itemBeingProcessed == null)
                {
                    return null;
                }
                return _itemBeingProcessed.ID;
            }
        }

        public ICollection<string> ItemIDs
        {
            get { return queue.Keys; }
        }

        public void AddItem( IUpdatableStatusItem item, bool next )
        {
            lock ( queue )
            {
                // Removing by ID first makes re-adding a queued item move it rather than fail,
                // since the keyed queue rejects duplicate keys.
                queue.Remove( item.ID );
                if( next && queue.Count > 0)
                {
                    queue.Insert( 0, item );
                }
                else
                {
                    queue.Add( item );
                }

                if( _itemBeingProcessed == null )
                {
                    ProcessItems();
                }
            }
		}

        public void AddList( IEnumerable<IUpdatableStatusItem> items, IList<IUpdatableStatusItem> priorityItems )
        {
            lock( queue )
            {
                // Replaces all pending items; a fetch already in flight is not affected.
                queue.Clear();

                foreach( var item in items)
                {
                    queue.Add(item);
                }

                if( priorityItems != null )
                {
                    PrioritizeQueue(priorityItems);
                }

                if( _itemBeingProcessed == null )
                {
                    ProcessItems();
                }
            }
        }

        /// <summary>
        /// Processes the items in queue. Callers hold the queue's lock.
        /// </summary>
        /// <returns>The item string to proces.</returns>
        private string ProcessItems()
        {
            if ( ( _itemBeingProcessed == null ) && queue.Any() )
            {
                if ( !_isProcessing )
                {
                    OnProcessingStarted();
                    _isProcessing = true;
                }// if

                var item = queue.FirstOrDefault();
                if ( item != null ) {
                    _itemBeingProcessed = item;
                    queue.Remove(_itemBeingProcessed.ID);
                    // This call is not awaited: it returns at its first await, and completion is
                    // handled in its finally block. If GetStatusAsync finishes synchronously, that
                    // finally block runs now on this thread and re-enters the lock, which C#
                    // allows.
                    GetItemStatusAsync( _itemBeingProcessed );
                    return item.ID;
                }
            }// if
            else
            {// outside
                // Reached on every call that finds the queue empty, even an AddList with no items;
                // event handlers run while the queue lock is held.
                OnProcessingCompleted();
                _isProcessing = false;
            }// else
            return null;
        }

        private async Task GetItemStatusAsync( IUpdatableStatusItem item )
        {
            var itemID = item.ID;


            // Exceptions from GetStatusAsync are caught and discarded, so a failing item still
            // lets the finally block advance the queue.
            try
            {
                await item.GetStatusAsync();
            }
            catch (Exception e)
            {
            }
            finally
            {
                lock ( queue )
                {
                    _itemBeingProcessed = null;
                    ProcessItems();
                }
            }
        }

        public void Stop()
        {
            lock ( queue )
            {
                // Only pending items are dropped. A fetch in flight still completes, and its
                // ProcessItems call then finds the queue empty and raises ProcessingCompleted.
                queue.Clear();
            }
        }

        /// <summary>
        /// Prioritizes the queue the items passed the queue.
        /// </summary>
        /// <param name="priorityItems">Priority devices.</param>
        public void PrioritizeQueue( IList<IUpdatableStatusItem> priorityItems ) {
            var priorityIDList = new List<string>();
            foreach( var item in priorityItems )
            {
                priorityIDList.Add( item.ID );
            }
            PrioritizeQueue( priorityIDList );
        }

        /// <summary>
        /// Prioritizes the queue the items passed the queue.
        /// </summary>
        /// <param name="priorityItemIDs">Priority item ids.</param>
        private void PrioritizeQueue(IList<string> priorityItemIDs)
        {
            // The next front slot advances only when an ID is found, so found items end up at the
            // front in priority-list order. For example, queue A,B,C,D with priorities C,X,A: C
            // moves to 0, giving C,A,B,D; X is skipped; A moves to 1, leaving C,A,B,D.
            int index = 0;
            lock( queue ) {
                foreach( var id in priorityItemIDs )
                {
                    try
                    {
                        // An absent ID throws KeyNotFoundException and a null ID throws
                        // ArgumentNullException; both are caught below, so that ID is skipped.
                        var item = queue[ id ];
                        if( item != null )
                        {
                            queue.Remove( item );
                            queue.Insert( index++, item );
                        }
                    }
                    catch( ArgumentNullException ex )
                    {}
                    catch (KeyNotFoundException ex)
                    {}
                }
            }
        }

        #region Events

        private void OnProcessingStarted()
        {
            if (ProcessingStarted != null)
            {
                ProcessingStarted(this, new EventArgs());
            }
        }

        private void OnProcessingCompleted()
        {
            if (ProcessingCompleted != null)
            {
                ProcessingCompleted(this, new EventArgs());
            }
        }

        #endregion

        /// <summary>
        /// An ordered list of pending items that also allows lookup and removal by ID, so IDs must
        /// be unique within the queue.
        /// </summary>
        private class ItemQueue : KeyedCollection<string, IUpdatableStatusItem>
        {
            protected override string GetKeyForItem(IUpdatableStatusItem item) {
                return item.ID;
            }

            public new ICollection<string> Keys 
            {
                get { 
                    // KeyedCollection creates its lookup dictionary lazily, so it can be null, for
                    // example before any item is added; in that case the keys are copied from the
                    // items.
                    if (Dictionary != null) {
                        return Dictionary.Keys;
                    }

                    return new Collection<string>(this.Select(GetKeyForItem).ToArray());
                }
            }
        }

        private ItemQueue queue = new ItemQueue();
    }
}
