using System.Collections.Generic;

namespace Brimerel.AiScripts
{
    /// <summary>
    /// Queue that hands out the entry of highest priority first; among equal priorities the newest
    /// entry comes first. Dequeue on an empty queue gives the default value.
    /// </summary>
    public class PriorityQueue<T>
    {
        private readonly List<PriorityContainer<T>> _entries = new List<PriorityContainer<T>>();

        public int Count
        {
            get { return _entries.Count; }
        }

        public void Enqueue(T item, int priority)
        {
            PriorityContainer<T> entry = new PriorityContainer<T>(item, priority);
            int index = _entries.FindIndex(other => entry.CompareTo(other) <= 0);
            _entries.Insert(index < 0 ? _entries.Count : index, entry);
        }

        public T Dequeue()
        {
            if (_entries.Count == 0)
            {
                return default(T);
            }
            T item = _entries[0].Target;
            _entries.RemoveAt(0);
            return item;
        }
    }
}
