/*
 * Tests ItemStatusUpdateService, which refreshes items one at a time by calling GetStatusAsync.
 * The Item fake logs each start, and it can wait on a TaskCompletionSource or throw. This lets a
 * test freeze the queue in the middle of an item and inspect QueueSize, CurrentItemBeingProcessed
 * and IsProcessing. The checks made right after SetResult rely on the rest of the queue running
 * inside that call. That happens because the gates are created without
 * RunContinuationsAsynchronously.
 */
using Homeboy.Shared.Services;
using Xunit;

namespace Homeboy.Tests
{
    /// <summary>
    /// The status-refresh queue: order, priorities, failures, Stop and its two events.
    /// </summary>
    public class StatusQueueTests
    {
        class Item : IUpdatableStatusItem
        {
            readonly List<string> log;
            /// <summary>
            /// While Gate is null the item completes synchronously.
            /// </summary>
            public TaskCompletionSource Gate;
            public bool Fails;
            public Item(string id, List<string> log) { ID = id; this.log = log; }
            public string ID { get; }
            public async Task GetStatusAsync()
            {
                // The ID is logged before waiting, so an item held at its gate already appears in
                // the log.
                log.Add(ID);
                if (Gate != null) await Gate.Task;
                if (Fails) throw new InvalidOperationException(ID);
            }
        }

        readonly List<string> log = new List<string>();
        Item Make(string id) => new Item(id, log);

        [Fact]
        public void NextItemGoesToTheHeadOfTheQueue()
        {
            var service = new ItemStatusUpdateService();
            var first = Make("A");
            first.Gate = new TaskCompletionSource();
            service.AddItem(first, false);
            service.AddItem(Make("B"), false);
            service.AddItem(Make("C"), true);
            // A is held at its gate, so only B and C are waiting; C was added with true and goes
            // ahead of B.
            Assert.Equal(2, service.QueueSize);
            Assert.Equal("A", service.CurrentItemBeingProcessed);

            first.Gate.SetResult();
            Assert.Equal(new[] { "A", "C", "B" }, log);
            Assert.False(service.IsProcessing);
        }

        [Fact]
        public void ListRunsPriorityItemsFirstAndAFailureDoesNotStopTheRest()
        {
            var service = new ItemStatusUpdateService();
            int started = 0, completed = 0;
            service.ProcessingStarted += (s, e) => started++;
            service.ProcessingCompleted += (s, e) => completed++;
            var items = new[] { Make("A"), Make("B"), Make("C"), Make("D") };
            items[3].Fails = true;

            // X is not in the list and never runs. D and B run first, in the order of the priority
            // list. D's exception does not stop A and C, and each event fires once for the whole
            // list.
            service.AddList(items, new List<IUpdatableStatusItem> { items[3], Make("X"), items[1] });

            Assert.Equal(new[] { "D", "B", "A", "C" }, log);
            Assert.Equal(1, started);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void PrioritizeAndStopWorkOnAQueueInProgress()
        {
            var service = new ItemStatusUpdateService();
            int completed = 0;
            service.ProcessingCompleted += (s, e) => completed++;
            var items = new[] { Make("A"), Make("B"), Make("C") };
            items[0].Gate = new TaskCompletionSource();
            service.AddList(items, null);
            // Prioritizing while A is held moves C ahead of B.
            service.PrioritizeQueue(new List<IUpdatableStatusItem> { items[2] });
            items[0].Gate.SetResult();
            Assert.Equal(new[] { "A", "C", "B" }, log);

            var more = new[] { Make("D"), Make("E") };
            more[0].Gate = new TaskCompletionSource();
            service.AddList(more, null);
            // Stop drops the queued E but cannot interrupt D, so IsProcessing stays true until D's
            // gate opens.
            service.Stop();
            Assert.Equal(0, service.QueueSize);
            Assert.True(service.IsProcessing);
            more[0].Gate.SetResult();
            Assert.Equal(new[] { "A", "C", "B", "D" }, log);
            // Both runs raise ProcessingCompleted, including the one ended by Stop.
            Assert.Equal(2, completed);
            Assert.False(service.IsProcessing);
        }

        class PoolItem : IUpdatableStatusItem
        {
            /// <summary>
            /// The counters are static, so every PoolItem shares them; Overlaps counts any start
            /// made while another item is still running.
            /// </summary>
            static int running;
            public static int Overlaps;
            public PoolItem(string id) { ID = id; }
            public string ID { get; }
            public async Task GetStatusAsync()
            {
                if (Interlocked.Increment(ref running) > 1) Interlocked.Increment(ref Overlaps);
                // Yield makes the item finish asynchronously, so the queue must go on from the
                // continuation.
                await Task.Yield();
                Interlocked.Decrement(ref running);
            }
        }

        [Fact]
        public async Task ItemsFinishingOnOtherThreadsRunOneAtATimeWhileListsArrive()
        {
            var service = new ItemStatusUpdateService();
            // Each of the 20000 rounds adds a list of two and a priority item while earlier items
            // are still finishing.
            for (int i = 0; i < 20000; i++)
            {
                service.AddList(new[] { new PoolItem("A" + i), new PoolItem("B" + i) }, null);
                service.AddItem(new PoolItem("C" + i), true);
            }
            // Waits at most 100 × 50 ms, about five seconds, for the queue to drain.
            for (int wait = 0; service.IsProcessing && wait < 100; wait++) await Task.Delay(50);

            Assert.Equal(0, PoolItem.Overlaps);
            Assert.False(service.IsProcessing);
        }
    }
}
