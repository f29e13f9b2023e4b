namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Motion task groups.
    /// </summary>
    public static class MotionTaskGroups
    {
        /// <summary>
        /// The general motion group.
        /// </summary>
        public const string GENERAL_GROUP = "Motion";

        /// <summary>
        /// The gantry X motion group.
        /// </summary>
        public const string XMOTION_GROUP = "XMotion";

        /// <summary>
        /// The gantry Y motion group.
        /// </summary>
        public const string YMOTION_GROUP = "YMotion";

        /// <summary>
        /// The gantry XY motion group.
        /// </summary>
        public const string XYMOTION_GROUP = "XYMotion";

        /// <summary>
        /// Group names are matched as exact strings, so renaming one changes which group a task
        /// falls into.
        /// </summary>
        public const string POLYGONMOTION_GROUP = "PolygonMotion";

        /// <summary>
        /// These two values contain spaces, unlike the other groups above.
        /// </summary>
        public const string BALLMOTION_GROUP = "Ball Positions";
        public const string BALLMOTION_POINTS = "Ball Points";
    }
}
