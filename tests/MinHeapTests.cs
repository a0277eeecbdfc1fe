/*
 * Checks the min-heap on ints: items come out smallest first and Count drops by one per poll, an
 * empty heap throws on Peek and Poll, and Contains answers only for items still held.
 */
using System;
using System.Linq;
using Xunit;

public class MinHeapTests {
    [Fact]
    public void PollsComeOutAscendingPastTheInitialCapacity() {
        // Eight adds go well past the 2 given to the constructor.
        var heap = new MinHeap<int>(2);
        var items = new[] { 5, 3, 9, 1, 7, 2, 8, 6 };
        foreach (var n in items) {
            heap.Add(n);
        }
        Assert.Equal(1, heap.Peek());
        foreach (var n in items.OrderBy(n => n)) {
            int count = heap.Count;
            Assert.Equal(n, heap.Poll());
            Assert.Equal(count - 1, heap.Count);
        }
    }

    [Fact]
    public void EmptyHeapThrows() {
        var heap = new MinHeap<int>();
        // The empty case raises IndexOutOfRangeException for both calls.
        Assert.Throws<IndexOutOfRangeException>(() => heap.Peek());
        Assert.Throws<IndexOutOfRangeException>(() => heap.Poll());
    }

    [Fact]
    public void ContainsOnlyTheItemsStillHeld() {
        var heap = new MinHeap<int>();
        Assert.False(heap.Contains(0));
        heap.Add(4);
        heap.Add(6);
        // This removes 4, the smaller, so only 6 should remain.
        heap.Poll();
        Assert.False(heap.Contains(4));
        Assert.True(heap.Contains(6));
        heap.Poll();
        Assert.False(heap.Contains(6));
    }
}
