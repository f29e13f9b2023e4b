namespace Talvovik.Common.Interfaces
{
    /// <summary>
    /// In this class we encapsulate derrived classes with a unique ID. It is used with ScannerEventWithScanObjectHandlerArgs data structure where the ID is the scan object relevant for the change incur.
    /// </summary>
    public class HasId : IHasID
    {
        /// <summary>
        /// This ID is used to uniquely identify a scan object.
        /// </summary>
        private readonly int m_id;


        /// <summary>
        /// COnstructor, sets the incoming ID.
        /// </summary>
        /// <param name="id"> ID used to uniquely identify a scan object.</param>
        public HasId(int id)
        {
            // The ID is fixed at construction, so the hash code stays stable while the object sits
            // in a hash set or dictionary.
            m_id = id;
        }


        /// <summary>
        /// ID used to uniquely identify the scan object.
        /// </summary>
        public int ID
        {
            get
            {
                return m_id;
            }
        }

        /// <summary>
        /// Checks if the incoming object and the current one are the same object. Done by comparing their ID property.
        /// </summary>
        /// <param name="obj"> the object to compare to.</param>
        /// <returns>true, if they are the same based on comparisson of their ID. false in the contrary.</returns>
        /// <remarks> This is used by collections which use the  Contains methods.</remarks>
        public override bool Equals(object obj)
        {
            bool bRetStatus = false;

            // Any IHasID implementation can compare equal to this one, not only HasId, so the two
            // sides of Equals need not share a type.
            var asHasID = obj as IHasID;
            if(asHasID != null)
            {
                // Only the ID decides equality. Two different objects that share an ID count as
                // the same item for Contains and Remove.
                bRetStatus = asHasID.ID == ID;
            }

            return bRetStatus;
        }

        /// <summary>
        /// Returns the hash code of the ID.
        /// </summary>
        /// <returns>The int hash code of the ID.</returns>
        /// <remarks> This shuld be used with hash sets.</remarks>
        public override int GetHashCode()
        {
            // Consistent with Equals: objects that compare equal by ID always produce the same
            // hash code.
            return ID.GetHashCode();
        }
    }
}
