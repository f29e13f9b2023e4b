/*
 * Delays filtering through a sliding window. Every item goes to BufferItem on arrival, and
 * ApplyFilter runs on each item only once later items have been buffered behind it. Flush applies
 * the items still waiting.
 */
using System;
using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    public abstract class BufferedFilter<T> : IDisposable
    {
        abstract protected void BufferItem(T item);
        abstract protected void ApplyFilter(T item);

        readonly int m_bufferSize;
        protected List<T> m_itemsBuffer;
        protected int m_itemsBufferIdx;
        int m_processedCount;
        long m_filteringTimeTicks;

        public BufferedFilter(int bufferSize)
        {
            m_bufferSize = bufferSize;
            m_itemsBuffer = new List<T>(bufferSize);
            m_itemsBufferIdx = 0;
            m_processedCount = 0;
            m_filteringTimeTicks = 0;
        }

        public void FilterItem(T item)
        {
            DateTime filterStarted = DateTime.Now;
            m_itemsBuffer.Add(item);
            BufferItem(item);
            // With bufferSize 5, items 0 to 4 fill the buffer and items 0, 1 and 2 are applied.
            // The oldest is then dropped and the index set back to the middle, so item 5 applies
            // item 3, and Flush later applies items 4 and 5.
            if (m_itemsBuffer.Count == m_bufferSize)
            {
                while (m_itemsBufferIdx < (m_itemsBuffer.Count / 2) + 1)
                {
                    ApplyFilter(m_itemsBuffer[m_itemsBufferIdx]);
                    m_itemsBufferIdx++;
                }
                m_itemsBufferIdx = m_itemsBuffer.Count / 2;
                m_itemsBuffer.RemoveAt(0);
            }
            var ts = DateTime.Now - filterStarted;
            m_filteringTimeTicks += ts.Ticks;
            m_processedCount++;
        }

        public virtual void Flush()
        {
            while (m_itemsBufferIdx < m_itemsBuffer.Count)
            {
                ApplyFilter(m_itemsBuffer[m_itemsBufferIdx]);
                m_itemsBufferIdx++;
            }
        }

        public virtual void Dispose()
        {
            if (m_itemsBuffer != null)
            {
                m_itemsBuffer.Clear();
                m_itemsBuffer = null;
            }
        }
    }
}
