using System;
using Talvovik.Common.Interfaces;

namespace Talvovik.Motion.Interfaces
{
    /// <summary>
    /// Base class used to describe controller configuration properties.
    /// </summary>
    public abstract class MotionControllerParamsBase : IMotionControllerParamsProperties
    {
        /// <summary>
        /// Gets or sets the required firmware version of the motion controller
        /// </summary>
        public string ControllerValidFwVersion { get; set; }

        /// <summary>
        /// Gets or sets the type of the motion controller
        /// </summary>
        public string Type { get; set; }


        /// <summary>
        /// Gets or sets the Name of the motion controller
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Command sender modue type.
        /// </summary>
        public string CommandSenderType { get; set; }
    }
}
