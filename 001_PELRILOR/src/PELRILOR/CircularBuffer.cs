namespace PELRILOR
{
    /// <summary>
    /// A fixed number of slots filled in a ring: once full, each Add overwrites the oldest entry.
    /// Indices are slot numbers. Head is the slot of the newest entry (0 while empty) and Tail the
    /// slot of the oldest.
    /// </summary>
    public class CircularBuffer<T>
    {
        private readonly T[] entries;
        private int head = 0;
        private int count = 0;

        public CircularBuffer(int size)
        {
            entries = new T[size];
        }

        public int BufferSize
        {
            get { return entries.Length; }
        }

        public int Count
        {
            get { return count; }
        }

        public int Head
        {
            get { return head; }
        }

        public int Tail
        {
            get { return count < entries.Length ? 0 : (head + 1) % entries.Length; }
        }

        public T this[int index]
        {
            get { return entries[index]; }
        }

        public void Add(T entry)
        {
            if (count > 0)
            {
                head = (head + 1) % entries.Length;
            }
            entries[head] = entry;
            if (count < entries.Length)
            {
                ++count;
            }
        }

        public T GetEntryAtIndex(int index)
        {
            return entries[index];
        }

        public void Clear()
        {
            for (int i = 0; i < entries.Length; ++i)
            {
                entries[i] = default(T);
            }
            head = 0;
            count = 0;
        }
    }
}
