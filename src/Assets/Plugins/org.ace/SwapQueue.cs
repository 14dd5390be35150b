using System.Collections.Generic;

namespace org.ace
{
    // Push from any thread; each frame the main thread calls Swap, then Pop until Empty.
    public class SwapQueue<T>
    {
        Queue<T> write = new Queue<T>(), read = new Queue<T>();
        readonly object sync = new object();

        public void Push(T item) { lock (sync) write.Enqueue(item); }

        public void Swap()
        {
            lock (sync)
            {
                if (read.Count > 0) while (write.Count > 0) read.Enqueue(write.Dequeue());
                else { Queue<T> t = read; read = write; write = t; }
            }
        }

        public bool Empty() { lock (sync) return read.Count == 0; }

        public T Pop() { lock (sync) return read.Dequeue(); }
    }
}
