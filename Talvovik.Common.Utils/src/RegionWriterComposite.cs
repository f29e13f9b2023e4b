/*
 * Forwards each written point to every added IRegionWriter in the order they were added, and
 * disposes them together. An m_closed flag makes Dispose act only once per batch of added writers.
 */
using System;
using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    public class RegionWriterComposite<T>: IRegionWriter<T>
    {
        private List<IRegionWriter<T>> m_writersList;
        private bool m_closed;

        public RegionWriterComposite()
        {
            // Starts closed, so disposing a composite with no writers does nothing.
            m_closed = true;
            m_writersList = new List<IRegionWriter<T>>();            
        }

        public void AddWriter(IRegionWriter<T> writer)
        {
            // Adding a writer reopens the composite, so after a Dispose a further AddWriter makes
            // the next Dispose dispose every writer in the list again, including ones already
            // disposed.
            m_closed = false;
            m_writersList.Add(writer);
        }

        #region IRegionWriter Members

        public void PointWrite(T point)
        {
            foreach (IRegionWriter<T> writer in m_writersList)
            {
                writer.PointWrite(point);
            }
        }

        #endregion

        #region IDispose Members

        /// <summary>
        /// Disposes all the added writers and rethrows the last exception raised by any of them
        /// </summary>
        public void Dispose()
        {
            if (!m_closed)
            {
                Exception lastException = null;
                // A failing writer doesn't stop the loop, so each remaining writer is still
                // disposed; earlier exceptions are dropped in favour of the last one.
                foreach (IRegionWriter<T> writer in m_writersList)
                {
                    try
                    {
                        writer.Dispose();
                    }
                    catch (Exception ex)
                    {
                        lastException = ex;
                    }
                    
                }
                // Marked closed before rethrowing, so a second Dispose call does nothing even when
                // the first one threw.
                m_closed = true;
                if ( lastException != null)
                    throw lastException;

            }
        }

        #endregion
    }
}
