namespace Talvovik.Common.Interfaces
{
    /// <summary>
    /// This class acts as a pseudo enumeration of the different possibilities when requesting STL data.
    /// </summary>
    public class RequestSTLDataType
    {
        /// <summary>
        /// The name of the data that was requested.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Constructor, creating the object with the incoming name.
        /// </summary>
        /// <param name="name">The name of the data type that is being requested.</param>
        public RequestSTLDataType(string name)
        {
            Name = name;
        }

        public override bool Equals(object obj)
        {
            // Equality is by Name, so a RequestSTLDataType built with the same name equals the
            // static instance.
            if (obj == null || !(obj is RequestSTLDataType))
            {
                return false;
            }

            return string.Equals(Name, ((RequestSTLDataType)obj).Name);
        }

        public override int GetHashCode()
        {
            // A null Name throws here. Name is readonly, so the hash stays stable once the object
            // is in a collection.
            return Name.GetHashCode();
        }

        /// <summary>
        /// Requesting an empty object.
        /// </summary>
        public static RequestSTLDataType None = new RequestSTLDataType("None");
        /// <summary>
        /// Requesting an STL with no holes.
        /// </summary>
        public static RequestSTLDataType FillHoles = new RequestSTLDataType("FillHoles");
        /// <summary>
        /// Requesting adaptive processing.
        /// </summary>
        public static RequestSTLDataType Adaptive = new RequestSTLDataType("Adaptive");
        /// <summary>
        /// Requesting an STL professed bith big and small faces.
        /// </summary>
        public static RequestSTLDataType LongFaces = new RequestSTLDataType("LongFaces");
        /// <summary>
        /// Requesting an STL containing info about holes.
        /// </summary>
        public static RequestSTLDataType HoleLoops = new RequestSTLDataType("HolesLoops");
        /// <summary>
        /// Requesting a loops DB.
        /// </summary>
        public static RequestSTLDataType LoopsDB = new RequestSTLDataType("LoopsDB");
    }
}
