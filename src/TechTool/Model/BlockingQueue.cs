/*
 * Moves items between threads through a lock-guarded queue that holds at most 50 entries. Peek and
 * Dequeue return default right away when the queue is empty. TryDequeue blocks until an item
 * arrives, or returns false once Close has marked the queue closing, woken the waiters and cleared
 * the queue.
 */
using System.Collections.Generic;
using System.Threading;

namespace TechTool.Model
{
    /// <summary>
    /// 서로 다른 Thread 사이에서 data 를 주고 받기 위하여 사용
    /// </summary>
    public class BlockingQueue<T>
    {
        readonly Queue<T> mQueue = new Queue<T>();
        private readonly int maxSize;
        public int Count => mQueue.Count;

        public BlockingQueue()
        {
            maxSize = 50;
        }

        public void Enqueue(T item)
        {
            lock (mQueue)
            {
                // Once 50 items are queued, new items are dropped without any signal to the
                // caller.
                if (mQueue.Count >= maxSize)
                    return;

                mQueue.Enqueue(item);
                // TryDequeue only waits while the queue is empty, so only the change from 0 to 1
                // item needs a pulse.
                if (mQueue.Count == 1)
                {
                    // wake up any blocked dequeue
                    Monitor.PulseAll(mQueue);
                }
            }
        }

        public T Peek()
        {
            lock (mQueue)
            {
                if (mQueue.Count == 0)
                    return default;
                else
                    return mQueue.Peek();
            }
        }

        public T Dequeue()
        {
            lock (mQueue)
            {
                if (mQueue.Count == 0)
                    return default;
                else
                {
                    T f = mQueue.Dequeue();
                    if (mQueue.Count == maxSize - 1)
                        Monitor.PulseAll(mQueue);

                    return f;
                }
            }
        }

        bool mClosing = false;

        public void Close()
        {
            lock (mQueue)
            {
                mClosing = true;
                Monitor.PulseAll(mQueue);
                mQueue.Clear();
            }
        }

        public bool TryDequeue(out T value)
        {
            lock (mQueue)
            {
                // The loop checks again after each wake-up, because PulseAll wakes every waiter
                // and another one may take the item first. Monitor.Wait gives up the lock while it
                // waits.
                while (mQueue.Count == 0)
                {
                    if (mClosing)
                    {
                        value = default;
                        return false;
                    }
                    Monitor.Wait(mQueue);
                }
                value = mQueue.Dequeue();
                if (mQueue.Count == maxSize - 1)
                    Monitor.PulseAll(mQueue);
                return true;
            }
        }
    }
}
