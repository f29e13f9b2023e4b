namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Representing an trouble shooter delegate.
    /// </summary>
    public delegate String InitializationTroubleShootGetter(String initializationKey, String objectKey);
}
