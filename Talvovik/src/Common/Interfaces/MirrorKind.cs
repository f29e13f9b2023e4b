using System;
using System.Collections.Generic;

namespace Talvovik.Common.Interfaces
{
    /// <summary>
    /// This class act as a simple enum for the various mirror kinds. 
    /// <remarks>We defined our own C# enum since Enum was flawed. We needed to store strings properly dor XML serialization and application side data storage with public means (e.g. settings files).</remarks>
    /// </summary>
    public class MirrorKind
    {
        protected readonly string m_mirrorName;

        public const string MirrorT = "T";
        public const string MirrorNXA = "NXA";
        public const string MirrorPXA = "PXA";
        public const string MirrorNYA = "NYA";
        public const string MirrorPYA = "PYA";
        public const string MirrorNXB = "NXB";
        public const string MirrorPXB = "PXB";
        public const string MirrorNYB = "NYB";
        public const string MirrorPYB = "PYB";
        public const string MirrorNXC = "NXC";
        public const string MirrorPXC = "PXC";
        

        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind T = new MirrorKind(MirrorT);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind NXA = new MirrorKind(MirrorNXA);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind PXA = new MirrorKind(MirrorPXA);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind NYA = new MirrorKind(MirrorNYA);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind PYA = new MirrorKind(MirrorPYA);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind NXB = new MirrorKind(MirrorNXB);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind PXB = new MirrorKind(MirrorPXB);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind NYB = new MirrorKind(MirrorNYB);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind PYB = new MirrorKind(MirrorPYB);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind NXC = new MirrorKind(MirrorNXC);
        /// <summary>
        /// To be used for all objects uniformaly across the application.
        /// </summary>
        public static readonly MirrorKind PXC = new MirrorKind(MirrorPXC); 

        /// <summary>
        /// Dictionary that holds all the mirror kinds.
        /// </summary>
        public static Dictionary<string, MirrorKind> MirrorKinds = new Dictionary<string, MirrorKind>
            {
                { MirrorT, T},
                { MirrorNXA, NXA},
                { MirrorPXA, PXA},
                { MirrorNYA, NYA},
                { MirrorPYA, PYA},
                { MirrorNXB, NXB},
                { MirrorPXB, PXB},
                { MirrorNYB, NYB},
                { MirrorPYB, PYB},
                { MirrorNXC, NXC},
                { MirrorPXC, PXC}
            };

        /// <summary>
        /// Mirror type integer.
        /// </summary>
        protected int m_mirrorType = -1;


        /// <summary>
        /// Constructor for a mirror with the given name.
        /// </summary>
        /// <param name="mirrorName">The name of the mirror. If the name is unknown, it is set to -1.</param>
        public MirrorKind(string mirrorName)
        {
            m_mirrorName = mirrorName;
            // An unknown name leaves m_mirrorType at -1 and TypeWasSet false.
            TypeWasSet = SetMirrorType(m_mirrorName);
        }

        /// <summary>
        /// Stores whether the mirror type is known to the app.
        /// </summary>
        public bool TypeWasSet { get; protected set; }

        /// <summary>
        /// Sets the mirror type based on its name.
        /// </summary>
        /// <param name="mirrorName">The name of the mirror</param>
        /// <returns>true if the name is a known mirror, false otherwise.</returns>
        private bool SetMirrorType(string mirrorName)
        {
            bool retVal = true;
            switch (mirrorName)
            {
                case MirrorT:
                    // These numbers are the MirrorType values that MirrorTypeToMirror maps back to
                    // instances. Both switches must change together to keep the round trip intact.
                    m_mirrorType = 0;
                    break;
                case MirrorNXA:
                    m_mirrorType = 1;
                    break;
                case MirrorPXA:
                    m_mirrorType = 2;
                    break;
                case MirrorNYA:
                    m_mirrorType = 3;
                    break;
                case MirrorPYA:
                    m_mirrorType = 4;
                    break;
                case MirrorNXB:
                    m_mirrorType = 5;
                    break;
                case MirrorPXB:
                    m_mirrorType = 6;
                    break;
                case MirrorNYB:
                    m_mirrorType = 7;
                    break;
                case MirrorPYB:
                    m_mirrorType = 8;
                    break;
                case MirrorNXC:
                    m_mirrorType = 9;
                    break;
                case MirrorPXC:
                    m_mirrorType = 10;
                    break;
                default:
                    retVal = false;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// The mirror type (an integer, that as of May 2016, is identical to the mirror "Int" field in the DB).
        /// </summary>
        public int MirrorType
        {
            get
            {
                return m_mirrorType;
            }
        }

        /// <summary>
        /// Getter for the name of the mirror.
        /// </summary>
        public string MirrorName
        {
            get
            {
                return m_mirrorName;
            }
        }

        /// <summary>
        /// The name of the mirror.
        /// </summary>
        public virtual string MirrorID
        {
            get
            {
                return m_mirrorName;
            }
        }

        /// <summary>
        /// Known names return the shared static instance. Any other name, including null, gets a
        /// new MirrorKind with type -1 and TypeWasSet false.
        /// </summary>
        public static MirrorKind GetMirrorFromName(string mirrorKind)
        {
            MirrorKind retVal = null;
            switch (mirrorKind)
            {
                case MirrorT:
                    retVal = T;
                    break;
                case MirrorPYB:
                    retVal = PYB;
                    break;
                case MirrorPYA:
                    retVal = PYA;
                    break;
                case MirrorPXC:
                    retVal = PXC;
                    break;
                case MirrorPXB:
                    retVal = PXB;
                    break;
                case MirrorPXA:
                    retVal = PXA;
                    break;
                case MirrorNYB:
                    retVal = NYB;
                    break;
                case MirrorNYA:
                    retVal = NYA;
                    break;
                case MirrorNXC:
                    retVal = NXC;
                    break;
                case MirrorNXB:
                    retVal = NXB;
                    break;
                case MirrorNXA:
                    retVal = NXA;
                    break;
                default:
                    retVal = new MirrorKind(mirrorKind);
                    break;
            }

            return retVal;
        }


        /// <summary>
        /// Returns the mirror kind based on its type as stored in the DB.
        /// </summary>
        /// <param name="mirrorType">The mirror type - as stored in the DB (an integer).</param>
        /// <returns>A MirrorKind object</returns>
        public static MirrorKind MirrorTypeToMirror(int mirrorType)
        {
            MirrorKind retVal = null;
            switch (mirrorType)
            {
                case 0:
                    retVal = T;
                    break;
                case 1:
                    retVal = NXA;
                    break;
                case 2:
                    retVal = PXA;
                    break;
                case 3:
                    retVal = NYA;
                    break;
                case 4:
                    retVal = PYA;
                    break;
                case 5:
                    retVal = NXB;
                    break;
                case 6:
                    retVal = PXB;
                    break;
                case 7:
                    retVal = NYB;
                    break;
                case 8:
                    retVal = PYB;
                    break;
                case 9:
                    retVal = NXC;
                    break;
                case 10:
                    retVal = PXC;
                    break;
                default:
                    // Any value outside 0 to 10 falls through to the probe mirrors, which yield null
                    // when no probe has that index.
                    retVal = ProbeMirrorKind.MirrorIndexToMirror(mirrorType);
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Uses the name of the mirror to compute its hash code. Done because we don't have a good hash code for this type (since we use it to store dictionary information, e.g. the result of localization card import).
        /// </summary>
        /// <returns>The hash code of the name of the mirror.</returns>
        public override int GetHashCode()
        {
            // Hashes MirrorID, which is the name. Equal names give equal hashes, matching Equals.
            // A null name throws here.
            return MirrorID.GetHashCode();
        }

        /// <summary>
        /// Checks whether the current object is exactly the same as the other. To be equal, the object type needs to be MirrorKind, and the mirror type needs to be the same.
        /// </summary>
        /// <param name="obj">The object being compared to the current one.</param>
        /// <returns>False if obj is NULL, or different type from MirrorKind, or has a different mirror type. Otherwise, true.</returns>
        public override bool Equals(object obj)
        {
            var retVal = false;
            var asMirrorKind = obj as MirrorKind;
            if ((object)asMirrorKind != null)
            {
                // Equality compares only MirrorID, so a MirrorKind and a ProbeMirrorKind with the
                // same name are equal, whatever their MirrorType.
                retVal = asMirrorKind.MirrorID == MirrorID;
            }

            return retVal;
        }

        /// <summary>
        /// Double equal operator.
        /// </summary>
        /// <param name="m1">First parameter to compare.</param>
        /// <param name="m2">Oecond parameter to compare.</param>
        /// <returns>true, if both are null, or if both are different from null and the mirror types are equal. false otherwise.</returns>
        public static bool operator ==(MirrorKind m1, MirrorKind m2)
        {
            // Two null operands are equal, so (a == null) is true when a is null, the inverse of !=.
            var retVal = (object)m1 == null && (object)m2 == null;
            if ((object)m1 != null && (object)m2 != null)
            {
                retVal = m1.MirrorID == m2.MirrorID;
            }

            return retVal;
        }

        /// <summary>
        /// Double not equal operator.
        /// </summary>
        /// <param name="m1">First parameter to compare.</param>
        /// <param name="m2">Oecond parameter to compare.</param>
        /// <returns>false, if at least one of the parameters is NULL. True if one of them is not NULL and both are not NULL and their mirror types are different. false otherwise.</returns>
        public static bool operator !=(MirrorKind m1, MirrorKind m2)
        {
            var retVal = false;
            // This is the exact inverse of ==: with both null, != returns false and == true.
            if ((object)m1 != null && (object)m2 != null)
            {
                retVal = m1.MirrorID != m2.MirrorID;
            }
            else if (((object)m1 == null && (object)m2 != null) || ((object)m1 != null && (object)m2 == null))
            {
                retVal = true;
            }

            return retVal;
        }

        public override string ToString()
        {
            return MirrorName;
        }

        public static Array GetDefaultMirrors()
        {
            // The order matches MirrorType 0 to 10, so each array position equals that mirror's
            // type.
            return new[] { T, NXA, PXA, NYA, PYA, NXB, PXB, NYB, PYB, NXC, PXC };
        }
    }
}
