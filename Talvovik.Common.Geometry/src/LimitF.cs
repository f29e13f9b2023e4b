using System.Linq;


namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// This enum defines constants which indicate a state in a limits range.
    /// </summary>
    public enum LimitMinMaxState
    {
        /// <summary>
        /// Value is above the max.
        /// </summary>
        AboveMax,

        /// <summary>
        /// Value is below the min.
        /// </summary>
        BelowMin,

        /// <summary>
        /// Value is between the min and max.
        /// </summary>
        InLimit
    };

    /// <summary>
    /// Represents limit class composed of min and max value.
    /// </summary>
    public class LimitF
    {
        /// <summary>
        /// These initial values are always overwritten by the constructor.
        /// </summary>
        private float m_min = float.MaxValue;
        private float m_max = float.MinValue;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">Initial min.</param>
        /// <param name="max">Initial max.</param>
        public LimitF(float min, float max)
        {
            m_min = min;
            m_max = max;
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the limit min value.
        /// </summary>
        public float Min
        {
            get { return m_min; }
            // The setter only widens: a value above the current Min is ignored, so a limit can
            // grow but never shrink.
            set
            {
                if (value < m_min)
                {
                    m_min = value;
                }
            }
        }

        /// <summary>
        /// Compares by value; neither operand may be null, since both are dereferenced.
        /// </summary>
        public static bool operator ==(LimitF limit1, LimitF limit2)
        {
            return ((limit1.Min == limit2.Min) && (limit1.Max == limit2.Max));
        }

        public static bool operator !=(LimitF limit1, LimitF limit2)
        {
            return !(limit1 == limit2);
        }

        /// <summary>
        /// Both bounds are inclusive, so a value equal to Min or Max reports InLimit.
        /// </summary>
        public LimitMinMaxState IsValueInLimit(float value)
        {
            if (value < m_min)
            {
                return LimitMinMaxState.BelowMin;
            }

            if (value > m_max)
            {
                return LimitMinMaxState.AboveMax;
            }

            return LimitMinMaxState.InLimit;
        }

        /// <summary>
        /// Gets or sets the limit max value.
        /// </summary>
        public float Max
        {
            get { return m_max; }
            // The setter only widens: a value below the current Max is ignored.
            set
            {
                if (value > m_max)
                {
                    m_max = value;
                }
            }
        }
        #endregion

        #region Public methods

        public override string ToString()
        {
            return m_min + " - " + m_max;
        }
        #endregion
    }
}
