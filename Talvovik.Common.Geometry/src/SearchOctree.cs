using System;
using System.Collections.Generic;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// An Octree: each node keeps up to maxLeafCapacity items and, when full, is divided into 8 children
    /// by halving its box along x, y and z.
    /// </summary>
    public class SearchOctree<T> : IDisposable
    {

        private List<KeyValuePair<Point3D, T>> m_items;
        private int m_maxLeafCapacity;
        private BoundingBox m_box;
        private SearchOctree<T>[] m_children;

        /// <summary>
        /// The list capacity is the leaf limit, and AddItem reads Capacity as its fullness test.
        /// The list must not be replaced or grown by other means.
        /// </summary>
        public SearchOctree(BoundingBox box, int maxLeafCapacity)
        {
            m_children = new SearchOctree<T>[8];
            m_box = box;
            m_maxLeafCapacity = maxLeafCapacity;
            m_items = new List<KeyValuePair<Point3D, T>>(m_maxLeafCapacity);
        }

        /// <summary>
        /// Search. Method is recursive.
        /// The result can be a concateration of results (Can be usefull for example by keeping result point in an PointCloud class instead of a list)
        /// </summary>
        /// <param name="box">The search region</param>
        /// <param name="result">The result</param>
        public void Search(BoundingBox box, ref List<T> result)
        {
            // A node keeps its own items after subdividing, so both its items and its children are
            // searched. Results are appended.
            if (m_box.Intersects(box) == true)
            {
                for (int i = 0; i < m_items.Count; i++)
                {
                    if (box.Contains(m_items[i].Key) == true)
                        result.Add(m_items[i].Value);
                }
                // Subdivide creates all eight children together, so checking the first one is
                // enough.
                if (m_children[0] != null)
                {
                    for (int f = 0; f < m_children.Length; f++)
                        m_children[f].Search(box, ref result);
                }
            }
        }

        public bool AddItem(T item, Point3D p)
        {
            bool added = false;
            if (m_box.Contains(p))
            {
                //If leaf..
                if (m_items.Count < m_items.Capacity)
                {//..don't generate children
                    m_items.Add(new KeyValuePair<Point3D, T>(p, item));
                    added = true;
                }
                else
                {
                    if (m_children[0] == null)//..don't have children..
                        Subdivide();
                    // The break stores each point once, in the first child that accepts it.
                    for (int i = 0; i < m_children.Length; i++)
                    {
                        if (m_children[i].AddItem(item, p))
                        {
                            added = true;
                            break;
                        }
                    }
                }

            }
            // Returns false when p lies outside this node's box.
            return added;
        }

        private void Subdivide()
        {
            var boxSize = new Point3D((m_box.Max.X - m_box.Min.X) / 2d,
                (m_box.Max.Y - m_box.Min.Y) / 2d,
                (m_box.Max.Z - m_box.Min.Z) / 2d);
            for (int x = 0; x < 2; x++)
            {
                for (int y = 0; y < 2; y++)
                {
                    for (int z = 0; z < 2; z++)
                    {
                        // The index packs the halves as bits, for example upper x, lower y, upper
                        // z gives 4 + 0 + 1 = 5.
                        int idx = x * 4 + y * 2 + z;
                        if (m_children[idx] == null)
                        {
                            var childMin = new Point3D(m_box.Min.X + x * boxSize.X, m_box.Min.Y + y * boxSize.Y, m_box.Min.Z + z * boxSize.Z);
                            var childMax = childMin + boxSize;
                            m_children[idx] = new SearchOctree<T>(new BoundingBox(childMin, childMax), m_maxLeafCapacity);
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            m_items.Clear();
            m_items = null;
            for (int i = 0; i < m_children.Length; i++)
            {
                if (m_children[i] != null)
                {
                    m_children[i].Dispose();
                    m_children[i] = null;
                }
            }

        }
    }
}
