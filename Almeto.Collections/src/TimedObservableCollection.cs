/*
 * Keeps a list of items that flag themselves as expired after a delay. Inserting an item resets
 * its Timed flag and, unless it is sticky, starts a delay that sets Timed to true once it ends.
 * Expired items stay in the list until ClearTimeds removes them.
 */
using MVVMHelpers;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Almeto.Collections
{
    public class TimedObservableCollection<T> : ObservableCollection<TimedItem<T>>
    {
        public TimedObservableCollection()
        {
            TimeSpan = TimeSpan.FromSeconds(5);
        }

        public TimedObservableCollection(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; set; }

        public void ClearTimeds()
        {
            for (var i = 0; i < Count; i++)
            {
                if (this[i].Timed)
                {
                    RemoveAt(i);
                    // Steps back because RemoveAt shifts later items down, so the item that moved
                    // into slot i is checked next; removing index 2 moves the old index 3 to 2.
                    i--;
                }
            }
        }

        public void Add(T content)
        {
            Add(new TimedItem<T>(content));
        }

        protected override void InsertItem(int index, TimedItem<T> item)
        {
            base.InsertItem(index, item);
            item.Timed = false;

            if (!item.Sticky)
            {
                // The item's own TimeSpan wins when set, otherwise the collection's; Timed is set
                // by a continuation, not necessarily on the calling thread.
                Task.Delay(item.TimeSpan ?? TimeSpan).ContinueWith(n => item.Timed = true);
            }
        }

        protected override void SetItem(int index, TimedItem<T> item)
        {
            base.SetItem(index, item);
            // A replaced slot restarts the timer for the new item using the collection's TimeSpan.
            TaskItem(item);
        }

        private void TaskItem(TimedItem<T> item)
        {
            item.Timed = false;
            Task.Delay(TimeSpan).ContinueWith(n => item.Timed = true);
        }
    }

    public class TimedItem<T> : PropertyNotificationObject
    {
        public TimedItem(T content)
        {
            Content = content;
            Sticky = false;
        }

        public TimedItem(T content, bool sticky)
        {
            Content = content;
            Sticky = sticky;
        }

        private bool _timed;
        public bool Timed
        {
            get { return _timed; }
            set { PropertyNotifier.SetAndRaiseIfNecessary(ref _timed, value); }
        }

        public bool Sticky { get; private set; }

        public TimeSpan? TimeSpan { get; set; }

        public T Content { get; private set; }

        public void Close()
        {
            // Marks the item expired at once, so the next ClearTimeds removes it.
            Timed = true;
        }
    }
}
