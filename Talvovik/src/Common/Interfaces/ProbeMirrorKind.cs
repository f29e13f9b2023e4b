using System.Collections.Generic;

namespace Talvovik.Common.Interfaces
{
    /// <summary>
    /// This is used to define mirrors by angle working with DCM.
    /// </summary>
    public class ProbeMirrorKind : MirrorKind
    {
        /// <summary>
        /// Angle of the mirror.
        /// </summary>
        private readonly float m_mirrorAngle;

        /// <summary>
        /// Lens used in this mirror.
        /// </summary>
        private readonly string m_mirrorLens;

        /// <summary>
        /// Index of this mirror in the mirror kinds list.
        /// </summary>
        private readonly int m_mirrorIndex;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mirrorName"> name of the mirror.</param>
        /// <param name="mirrorAngle">Angle of the mirror.</param>
        /// <param name="mirrorLens">Lens used in this mirror.</param>
        /// <param name="mirrorIndex">the origin mirrors kinds if were removed.</param>
        public ProbeMirrorKind(string mirrorName, float mirrorAngle, string mirrorLens, int mirrorIndex) :
                    base(mirrorName)
        {
            // MirrorType is overwritten with the index, so a probe mirror's type is its probe index
            // and not the base class's name-derived code.
            m_mirrorAngle = mirrorAngle;
            m_mirrorLens = mirrorLens;
            m_mirrorIndex =  mirrorIndex;
            m_mirrorType = m_mirrorIndex;

            // Equality goes by MirrorID, which is the name. A second probe mirror with an existing
            // name is therefore never added, even if its angle or lens differs.
            if (!m_mirrors.Contains(this))
            {
                // An index inside the list inserts at that slot and shifts later entries up by
                // one. An index at or past the end appends. With 3 entries, index 1 inserts at
                // position 1, while index 7 lands at position 3.
                if (m_mirrors.Count > mirrorIndex)
                {
                    m_mirrors.Insert(mirrorIndex, this);
                }
                else
                {
                    m_mirrors.Add(this);
                }
            }

        }

        /// <summary>
        /// Index of this mirror in the mirror kinds implementation.
        /// </summary>
        public int MirrorIndex
        {
            get
            {
                return m_mirrorIndex;
            }
        }

        /// <summary>
        /// Angle of the mirror.
        /// </summary>
        public float MirrorAngle
        {
            get
            {
                return m_mirrorAngle;
            }
        }

        /// <summary>
        /// Returns the mirror kind based on a given index.
        /// </summary>
        /// <param name="mirrorType">The index of the mirror in the mirror kinds list.</param>
        /// <returns>The mirror kind at the given index - if does not exists returns null.</returns>
        public static MirrorKind MirrorIndexToMirror(int mirrorType)
        {
            ProbeMirrorKind retVal = null;
            try
            {
                // Looked up by the probe's index, which is its MirrorType; null when none has it.
                retVal = m_mirrors.Find(mirror => mirror.m_mirrorIndex == mirrorType);
            }
            catch
            {
            }

            return retVal;
        }

        /// <summary>
        /// List that holds the mirror kinds at the probe.
        /// </summary>
        private static List<ProbeMirrorKind> m_mirrors = new List<ProbeMirrorKind>();
    }
}
