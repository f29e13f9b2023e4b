using System;
using System.Drawing;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// An inclusive run of pixels [StartX, EndX] on row Y that has already been filled.
    /// </summary>
    internal struct FloodFillRange
    {
        public int StartX;
        public int EndX;
        public int Y;

        public FloodFillRange(int startX, int endX, int y)
        {
            StartX = startX;
            EndX = endX;
            Y = y;
        }
    }

    /// <summary>
    /// A FIFO queue backed by an array. Space freed at the front is reclaimed only when the array
    /// grows.
    /// </summary>
    internal class FloodFillRangeQueue
    {
        private FloodFillRange[] array;
        private int size;
        private int head;

        public int Count{
            get { return size; }
        }
            

        public FloodFillRangeQueue() : this(10000){}

        public FloodFillRangeQueue(int initialSize)
        {
            array = new FloodFillRange[initialSize];
            head = 0;
            size = 0;
        }

        public FloodFillRange First { get { return array[head]; } }

        public void Enqueue(ref FloodFillRange r)
        {
            // Growth is triggered when the tail reaches the end of the array. It copies only the
            // live items, from head, so capacity doubles and the front gap is discarded.
            if (size + head == array.Length)
            {
                var newArray = new FloodFillRange[2 * array.Length];
                Array.Copy(array, head, newArray, 0, size);
                array = newArray;
                head = 0;
            }

            array[head + size++] = r;
        }

        /// <summary>
        /// On an empty queue this returns a default range (0, 0, 0) instead of throwing; callers
        /// check Count first.
        /// </summary>
        public FloodFillRange Dequeue()
        {
            FloodFillRange range = new FloodFillRange();
            if (size > 0)
            {
                range = array[head];
                array[head] = new FloodFillRange();
                head++;
                size--;
            }
            return range;
        }
    }

    /// <summary>
    /// Scanline flood fill on a float height map indexed [x, y]. It overwrites every connected cell
    /// within Tolerance of the start value with FillValue.
    /// </summary>
    public class QueueLinearFloodFiller
    {
        protected float[,] m_bitmap;
        protected bool m_fillDiagonally;
        protected bool m_slow;
        protected int m_bitmapWidth;
        protected int m_bitmapHeight;
        protected bool[] m_pixelsChecked;
        protected float m_startValue;
        protected float m_tolerance = 1;
        protected float m_fillValue = -1;
        private FloodFillRangeQueue ranges;

        /// <summary>
        /// Whether or not the flood fill should be performed slow.
        /// </summary>
        public bool Slow
        {
            get { return m_slow; }
            set { m_slow = value; }
        }

        /// <summary>
        /// The value to fill the region with.
        /// </summary>
        public float FillValue
        {
            get { return m_fillValue; }
            set { m_fillValue = value; }
        }

        /// <summary>
        /// Whether or not diagonal pixels are used when calculating area to fill.
        /// </summary>
        public bool FillDiagonally
        {
            get { return m_fillDiagonally; }
            set { m_fillDiagonally = value; }
        }

        /// <summary>
        /// Only pixels whose value lies within the the boundaries of the tolerance
        /// will be filled.
        /// </summary>
        public float Tolerance
        {
            get { return m_tolerance; }
            set { m_tolerance = value; }
        }

        /// <summary>
        /// Bitmap whose pixels are filled in.
        /// </summary>
        public float[,] Bitmap
        {
            get { return m_bitmap; }
            set { m_bitmap = value; }
        }

        /// <summary>
        /// Constructor.
        /// Makes sure all properties are set to default values.
        /// </summary>
        public QueueLinearFloodFiller(float[,] bitmap)
        {
            FillValue = -1;
            FillDiagonally = true;
            Slow = false;
            Tolerance = 0;
            Bitmap = bitmap;
        }

        /// <summary>
        /// Fills the image with the fill value from the specified node.
        /// </summary>
        public void FloodFill(Point pt)
        {
            PrepareForFloodFill(pt);

            // The starting capacity scales with the map size; the queue grows itself if this is
            // not enough.
            ranges = new FloodFillRangeQueue((m_bitmapWidth + m_bitmapHeight) / 2 * 5);
            var x = pt.X;
            var y = pt.Y;
            // Every tolerance test compares against this seed value, not against neighbouring
            // cells, so the filled region cannot drift gradually.
            m_startValue = m_bitmap[x, y];
            var pixelsChecked = m_pixelsChecked;

            // Fill current range and add adjacent vertical ranges to the queue
            LinearFill(ref x, ref y);

            // While vertical ranges remain, continue filling
            while (ranges.Count > 0)
            {
                var range = ranges.Dequeue();

                int downIndex = m_bitmapWidth * (range.Y + 1) + range.StartX; // Start of line below
                int upIndex = m_bitmapWidth * (range.Y - 1) + range.StartX; // Start of line above
                var upY = range.Y - 1; // Row above
                var downY = range.Y + 1; // Row below

                for (var i = range.StartX; i <= range.EndX; i++)
                {
                    // Start fill upwards if we're not on the top row and the pixel above this one is within the tolerance
                    if (range.Y > 0 && !pixelsChecked[upIndex] && CheckPixel(ref i, ref upY))
                        LinearFill(ref i, ref upY);

                    // Start fill downwards if we're not on the bottom row and the pixel below this one is within the tolerance
                    if (range.Y < (m_bitmapHeight - 1) && !pixelsChecked[downIndex] && CheckPixel(ref i, ref downY))
                        LinearFill(ref i, ref downY);

                    downIndex++;
                    upIndex++;
                }
            }
        }


        protected void PrepareForFloodFill(Point pt)
        {
            m_bitmapWidth = m_bitmap.GetLength(0);
            m_bitmapHeight = m_bitmap.GetLength(1);
            // A flat visited array indexed as width*y + x, one bool per cell, reallocated on every
            // fill.
            m_pixelsChecked = new bool[m_bitmapWidth * m_bitmapHeight];
        }

        /// <summary>
        /// Finds the furthermost left and right boundaries of the fill area
        /// on a given y coordinate, starting from a given x coordinate, filling as it goes.
        /// Adds the resulting horizontal range to the queue of floodfill ranges,
        /// to be processed in the main loop.
        /// </summary>
        /// <param name="x">The x coordinate to start from.</param>
        /// <param name="y">The y coordinate to check at.</param>
        private void LinearFill(ref int x, ref int y)
        {
            var bitmap = m_bitmap;
            var pixelsChecked = m_pixelsChecked;
            var fillValue = m_fillValue;
            var width = m_bitmapWidth;
            int left = x;
            int px = x;
            int pixelIndex = width * y + px;

            // Left of center
            do
            {
                // The start cell is filled without a tolerance check, because it defines the start
                // value.
                bitmap[px, y] = fillValue;
                pixelsChecked[pixelIndex] = true;
                left--;
                pixelIndex--;
                px--;
            } while (left >= 0 
                && !pixelsChecked[pixelIndex] && CheckPixel(ref px, ref y));

            // The loop stops one cell past the edge, so this steps back to the last filled cell.
            // The right pass starts again from the seed and refills it, which is harmless.
            left++;
            px = x;
            int right = px;
            pixelIndex = width * y + px;
            // Right of center
            do
            {
                bitmap[px, y] = fillValue;
                pixelsChecked[pixelIndex] = true;
                right++;
                pixelIndex++;
                px++;
            } while (right < width 
                && !pixelsChecked[pixelIndex] && CheckPixel(ref px, ref y));
            right--;
            var r = new FloodFillRange(left, right, y);
            ranges.Enqueue(ref r);
        }

        /// <summary>
        /// Sees if a pixel is within the tolerance range.
        /// </summary>
        protected bool CheckPixel(ref int x, ref int y)
        {
            // An inclusive band of start value ± tolerance. With the default tolerance of 0, only
            // exactly equal values are filled.
            return m_bitmap[x,y] >= m_startValue - m_tolerance && m_bitmap[x, y] <= m_startValue + m_tolerance;
        }
    }
}
