/*
 * Checks three helpers: BlockingQueue's cap of 50, where a further item is dropped and the oldest
 * stays at the head; TryDequeue, which waits for an item and returns false once the queue is
 * closed; and ConnectionTimer's count of timeout calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TechTool.Helpers;
using TechTool.Model;
using Xunit;

namespace TechTool.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void BlockingQueue_DropsThe51stItem()
        {
            BlockingQueue<string> queue = new BlockingQueue<string>();
            for (int i = 1; i <= 51; i++)
            {
                queue.Enqueue(i.ToString());
            }

            Assert.Equal(50, queue.Count);
            Assert.Equal("1", queue.Peek());
        }

        [Fact]
        public async Task BlockingQueue_TryDequeueWaitsForAnItem_AndFailsOnceClosed()
        {
            BlockingQueue<string> queue = new BlockingQueue<string>();
            string value = null;
            Task<bool> reader = Task.Run(() => queue.TryDequeue(out value));
            // Gives the reader time to block before any item exists.
            Thread.Sleep(100);
            Assert.False(reader.IsCompleted);

            queue.Enqueue("point");
            Assert.True(await reader.WaitAsync(TimeSpan.FromSeconds(2)));
            Assert.Equal("point", value);

            reader = Task.Run(() => queue.TryDequeue(out value));
            Thread.Sleep(100);
            // Closing while the reader waits must wake it with false.
            queue.Close();
            Assert.False(await reader.WaitAsync(TimeSpan.FromSeconds(2)));
        }

        [Fact]
        public void ConnectionTimer_TimesOutOnTheThirdCallOfAWaitOf3()
        {
            ConnectionTimer timer = new ConnectionTimer(state => { });
            // With a wait of 3, the third IfTimeout call is the first to report a timeout, and the
            // timer then counts as not connected.
            timer.SetNotConnectedWait(3);

            Assert.False(timer.IfTimeout());
            Assert.False(timer.IfTimeout());
            Assert.True(timer.IfTimeout());
            Assert.False(timer.IfConnected);
            timer.Close();
        }
    }
}
