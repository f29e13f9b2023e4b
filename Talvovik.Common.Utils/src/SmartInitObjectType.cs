/*
 * Gives each Smart init object an explicit number from 0 to 10, with no value repeated.
 */
namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents an init. objects group.
    /// </summary>
    public enum SmartInitObjectType
    {
        SmartProbeIP = 0,
        SmartConoProbeVersion = 1,
        SmartLaserPower = 2,
        SmartFrequency = 3,
        /// <summary>
        /// Declared here but numbered 10, after SmartLensParameters, so declaration order and value
        /// differ.
        /// </summary>
        SmartMaxFrequency = 10,
        SmartAcquisitionMode = 4,
        SmartGeneral = 5,
        SmartLens = 6,
        SmartLensByIndex = 7,
        SmartLensByName = 8,
        SmartLensParameters = 9
    }
}
