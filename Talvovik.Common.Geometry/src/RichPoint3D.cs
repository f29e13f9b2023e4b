using System;
using System.Drawing;




namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// This class represents a point of more than just coordinates.
    /// </summary>
    public class RichPoint3D : ICloneable
    {
        #region Private Members

        /// <summary>
        /// Projection delegate supplied at construction; PointScreen calls it on every read, so it
        /// must not be null when that property is used.
        /// </summary>
        private ConvertPoint3DToScreenPoint m_convertPoint3DToScreen;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the actual point in 3D.
        /// </summary>
        public Point3D Point { get; set; }

        /// <summary>
        /// Gets the point projected on 2D.
        /// </summary>
        public PointF PointScreen { get { return m_convertPoint3DToScreen(this.Point); } }

        /// <summary>
        /// Gets or sets whether or not this point is visible. 
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets the vertex index related to this point. 
        /// </summary>
        public int VertexIdx { get; set; }

        /// <summary>
        /// Gets or sets whether or not this point is valid. 
        /// </summary>
        public bool Valid { get; set; }

        #endregion

        #region CTOR

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="point">The 3D point.</param>
        /// <param name="vertexId">The vertex index related to this point.</param>
        /// <param name="convertPoint3DToScreen">The function to convert to screen point.</param>
        /// <param name="visible">Is this point visible.</param>
        public RichPoint3D(Point3D point, int vertexId, ConvertPoint3DToScreenPoint convertPoint3DToScreen, bool visible)
        {
            // A new point always starts out Valid; only a caller can clear it.
            this.Point = point;
            this.Visible = visible;
            m_convertPoint3DToScreen = convertPoint3DToScreen;
            this.VertexIdx = vertexId;
            this.Valid = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="other">Another point to clone.</param>
        public RichPoint3D(RichPoint3D other)
        {
            this.Point = other.Point;
            this.Visible = other.Visible;
            // The copy shares the same projection delegate, so both points project through the
            // same view.
            m_convertPoint3DToScreen = other.m_convertPoint3DToScreen;
            this.VertexIdx = other.VertexIdx;
            this.Valid = other.Valid;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Override ToString()
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Point.ToString();
        }


        /// <summary>
        /// Copy made through the copy constructor, keeping the projection delegate shared.
        /// </summary>
        public virtual object Clone()
        {
            return new RichPoint3D(this);
        }

        #endregion

    }
}
