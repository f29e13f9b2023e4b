namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Validation thresholds for object.
    /// </summary>
    public interface IValidationParam
    {
        /// <summary>
        /// Gets the max criteria.
        /// </summary>
        /// <value>
        /// The max criteria.
        /// </value>
        double MaxCriteria { get; }

        /// <summary>
        /// Gets the max criteria delta.
        /// </summary>
        /// <value>
        /// The max criteria delta.
        /// </value>
        double MaxCriteriaDelta { get; }

        /// <summary>
        /// Gets the min criteria.
        /// </summary>
        /// <value>
        /// The min criteria.
        /// </value>
        double MinCriteria { get; }

        /// <summary>
        /// Gets the min criteria delta.
        /// </summary>
        /// <value>
        /// The min criteria delta.
        /// </value>
        double MinCriteriaDelta { get; }

        /// <summary>
        /// Gets the min obj height.
        /// </summary>
        /// <value>
        /// The min obj height.
        /// </value>
        double MinObjHeight { get; }

        /// <summary>
        /// Gets the max obj height.
        /// </summary>
        /// <value>
        /// The max obj height.
        /// </value>
        double MaxObjHeight { get; }

        /// <summary>
        /// Gets the lowest max criteria.
        /// </summary>
        /// <value>
        /// The lowest max criteria.
        /// </value>
        double LowestMaxCriteria { get; }

        /// <summary>
        /// Gets the lowest min criteria.
        /// </summary>
        /// <value>
        /// The lowest min criteria.
        /// </value>
        double LowestMinCriteria { get; }

        /// <summary>
        /// Sign convention of the thresholds above; the interface itself does not say how Min and
        /// Max relate when this is false.
        /// </summary>
        Boolean Positive { get; }
    }
}
