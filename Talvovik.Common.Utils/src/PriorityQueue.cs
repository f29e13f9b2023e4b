using System;
using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Implements a priority queue based on a <em>binary heap</em>. The heap data is stored in an array that
    /// is automatically grown in eponential steps when it is full
    /// </summary>
    public class PriorityQueue<T>
    {
        /// <summary>
        /// Initial capacity for the heap when created with no arguments
        /// </summary>
        private const int InitialCapacity = 100;
        /// <summary>
        /// Rate at which the heap's storage array reallocates when it's full
        /// </summary>
        private const int GrowFactor = 2;
        /// <summary>
        /// Fixed offset between successive allocations in extending the array
        /// </summary>
        private const int MinGrow = 1;

        /// <summary>
        /// Returns the current number of items in the heap
        /// </summary>
        public int Count
        {
            // Counts only live items; slots at or beyond this index may still hold popped values.
            get { return m_size; }
        }

        /// <summary>
        /// Returns the current capacity of the heap
        /// </summary>
        public int Capacity
        {
            // Length of the storage array, not the number of items. It only shrinks back through
            // Clear.
            get { return m_capacity; }
        }

        /// <summary>
        /// Provides ordering between nodes based on priorities 
        /// </summary>
        protected IComparer<T> m_comparer { get; private set; }
   
        /// <summary>
        /// Initial capacity of the heap
        /// </summary>
        private int m_capacity = InitialCapacity;

        /// <summary>
        ///  Storage for all heap nodes
        /// </summary>
        private T[] m_heap = new T[InitialCapacity];

        /// <summary>
        ///  Number of elements stored in array
        /// </summary>
        private int m_size;

        /// <summary>
        /// Creates a Priority Queue for any given type and initialize it with a given ordering scheme
        /// </summary>
        /// <param name="comparer">Any class that implements the IComparer interface. The class provides the ordering of elements</param>
        public PriorityQueue(IComparer<T> comparer)
        {
            // The comparer is not checked for null, so a null comparer fails on the first
            // comparison during Push or Pop.
            m_comparer = comparer;
        }

        /// <summary>
        /// Drops all items and goes back to a fresh array of the initial capacity, however large
        /// the heap had grown.
        /// </summary>
        public void Clear()
        {
            m_heap = new T[InitialCapacity];
            m_size = 0;
            m_capacity = InitialCapacity;
        }

        /// <summary>
        /// Determines which node dominates another. Dominance is determined by the IComparer used
        /// </summary>
        /// <param name="x">First node in comparison</param>
        /// <param name="y">Second node in comparison</param>
        /// <returns>True if first node dominates second; false otherwise</returns>
        private bool Dominates(T x, T y)
        {
            // A compare result of zero counts as dominating, so equal items are never swapped. The
            // order among equal priorities is therefore not kept as inserted.
            return m_comparer.Compare(x, y) <= 0;
        }

        /// <summary>
        /// Inserts a node in the correct place according to the heap ordering
        /// </summary>
        /// <param name="item">Item being inserted</param>
        public void Push(T item)
        {
            // Check if storage array is full
            if (Count == Capacity)
                Grow();

            // Insert node to the end of the queue
            m_heap[m_size++] = item;

            // Reorder the heap after insertion
            BubbleUp(m_size - 1);
        }

        /// <summary>
        /// Removes the first item in the queue according to the heap ordering, and reorders the heap
        /// </summary>
        /// <returns>The topmost item according to the heap ordering</returns>
        public T Pop()
        {
            // Pop on an empty queue throws instead of returning a default value.
            if (Count == 0)
                throw new InvalidOperationException("Heap is empty");

            T result = m_heap[0];
            // The count is decremented before the swap, so m_size now indexes the old last item.
            // Swapping it to the root leaves the old root just past the live range, where
            // BubbleDown never looks.
            m_size--;

            // Move last element to the top
            Swap(m_size, 0);

            // Reorder heap
            BubbleDown(0);

            return result;
        }

        /// <summary>
        /// Reorders the queue based on any changes in priority of its nodes
        /// </summary>
        public void Update()
        {
            // Sifts every parent down, from the last one to the root, which restores the order
            // whichever nodes' priorities have changed.
            for (int i = m_size / 2 - 1; i >= 0; i--)
                BubbleDown(i);
        }

        /// <summary>
        /// Moves an item up in the heap ordering until it is located at the correct position
        /// </summary>
        /// <param name="i">Index of node that needs to move up in the heap ordering</param>
        private void BubbleUp(int i)
        {
            // For i = 0 this gives 0, because integer division truncates toward zero. The i != 0
            // test below keeps the root from comparing with itself.
            int parent = (i - 1)/2;

            // If item is less than its parent, swap the two
            if (i != 0 && !Dominates(m_heap[parent], m_heap[i]))
            {
                Swap(i, parent);
                // Recursion depth is bounded by the heap height, about log2 of Count.
                BubbleUp(parent); // Recursively continue to arrange the heap ordering            
            }
            // else: the item is in a sorted order already with respect to its direct parent
        }

        /// <summary>
        /// Pushes a node down in the heap ordering until it reaches the correct position, while moving
        /// the dominating nodes up 
        /// </summary>
        /// <param name="i"></param>
        private void BubbleDown(int i)
        {
            // Picks the index, among i and its children, whose item should sit highest. When d
            // equals i the heap property holds below this node.
            int d = Dominating(i);
            if (d == i)
                return;
            Swap(i, d);
            BubbleDown(d);
        }

        /// <summary>
        /// Returns the node that should dominate a given node
        /// </summary>
        /// <param name="i">Index of node</param>
        /// <returns>Index of the dominating node</returns>
        private int Dominating(int i)
        {
            int d = i;

            // Find child node indices
            int l = 2*i + 1;
            // Children of i sit at 2i+1 and 2i+2. For example, node 3 has children 7 and 8.
            int r = l + 1;

            // Determine if first child dominates            
            d = GetDominating(l,d);

            // Determine if second child dominates
            d = GetDominating(r,d);            

            return d;
        }

        /// <summary>
        /// Returns newNode only if it is a live index and the current best does not dominate it. On
        /// a tie the current best is kept.
        /// </summary>
        private int GetDominating(int newNode, int dominatingNode)
        {
            // Need to check if left node exists, because heap is not full
            if (newNode < m_size && !Dominates(m_heap[dominatingNode], m_heap[newNode]))
                return newNode;
            else
                return dominatingNode;
        }

        /// <summary>
        /// Swaps the position of two nodes in the storage array 
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        private void Swap(int i, int j)
        {
            T temp = m_heap[i];
            m_heap[i] = m_heap[j];
            m_heap[j] = temp;
        }

        /// <summary>
        /// Increases the capacity of the storage array
        /// </summary>
        private void Grow()
        {
            // The capacity doubles and then adds one. For example, 100 becomes 201, and 201
            // becomes 403.
            int newCap = (m_capacity * GrowFactor) + MinGrow;
            T[] temp = new T[newCap];
            // Only reached when Count equals the capacity, so copying the whole old array keeps
            // every live item.
            Array.Copy(m_heap, temp, m_capacity);
            m_heap = temp;
            m_capacity = newCap;
        }
    }
}
