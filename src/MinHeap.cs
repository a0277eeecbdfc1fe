/*
 * Array-backed binary min-heap: the smallest item by CompareTo sits at index 0, and no parent is
 * greater than its children. Add appends at the end and sifts the item up, doubling the array when
 * full; Poll takes the root, moves the last item into its place and sifts it down. Peek and Poll
 * throw IndexOutOfRangeException when empty.
 */
using System;
using System.Linq;

public partial class MinHeap<T> where T : IComparable<T> {
    private int m_capacity;
    private int m_size;
    private T[] m_data;

    public int Count => m_size;

    public MinHeap(int capacity = 16) {
        m_capacity = capacity;
        m_size = 0;
        m_data = new T[capacity];
    }

    public T Peek() {
        if (m_size == 0) throw new IndexOutOfRangeException();
        return m_data[0];
    }

    public T Poll() {
        if (m_size == 0) throw new IndexOutOfRangeException();

        var item = m_data[0];
        // Moving the last item to the root keeps the tree complete; with a single item this copies
        // slot 0 onto itself, and HeapifyDown finds no child to visit.
        m_size--;
        m_data[0] = m_data[m_size];

        HeapifyDown();

        return item;
    }

    public void Add(T t) {
        if (m_size == m_capacity) {
            // Capacity doubles, for example from 16 to 32, before the new item is written.
            Resize(m_capacity * 2);
        }

        m_data[m_size] = t;
        m_size++;

        HeapifyUp();
    }

    public bool Contains(T t) {
        // Scans only the first Count items. Slots beyond them hold stale items.
        return m_data.Take(m_size).Contains(t);
    }

    // Utils

    private int GetLeftChildIndex(int parent) => 2 * parent + 1;
    private int GetRightChildIndex(int parent) => 2 * parent + 2;
    /// <summary>
    /// Children of i sit at 2i+1 and 2i+2 and its parent at (i−1)/2: index 2 has children 5 and 6,
    /// and both map back to 2. For index 0 the integer division gives 0, so HasParent is true at
    /// the root.
    /// </summary>
    private int GetParentIndex(int child) => (child - 1) / 2;

    private bool HasLeftChild(int index) => GetLeftChildIndex(index) < m_size;
    private bool HasRightChild(int index) => GetRightChildIndex(index) < m_size;
    private bool HasParent(int index) => GetParentIndex(index) >= 0;

    private T LeftChild(int index) => m_data[GetLeftChildIndex(index)];
    private T RightChild(int index) => m_data[GetRightChildIndex(index)];
    private T Parent(int index) => m_data[GetParentIndex(index)];

    private void Swap(int first, int second) {
        var temp = m_data[first];
        m_data[first] = m_data[second];
        m_data[second] = temp;
    }

    private void Resize(int newSize) {
        if (newSize > m_capacity) {
            Array.Resize(ref m_data, newSize);
            m_capacity = newSize;
        }
    }

    private void HeapifyUp() {
        int index = m_size - 1;
        // At the root, Parent is the root itself, and an item compared with itself gives 0, which
        // ends the loop.
        while (HasParent(index) && Parent(index).CompareTo(m_data[index]) > 0) {
            Swap(GetParentIndex(index), index);
            index = GetParentIndex(index);
        }
    }

    /// <summary>
    /// The root sinks, swapping with its smaller child while that child is smaller.
    /// </summary>
    private void HeapifyDown() {
        int index = 0;
        while (HasLeftChild(index)) {
            int smaller = GetLeftChildIndex(index);
            // The right child is taken only when it is strictly smaller, so ties go to the left.
            if (HasRightChild(index) && RightChild(index).CompareTo(LeftChild(index)) < 0) {
                smaller = GetRightChildIndex(index);
            }
            // Stops once the smaller child is not below the sinking item, so equal items are never
            // swapped.
            if (m_data[smaller].CompareTo(m_data[index]) >= 0) break;
            Swap(index, smaller);
            index = smaller;
        }
    }
}
