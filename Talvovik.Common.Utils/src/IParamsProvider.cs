namespace Talvovik.Common.Utils
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Object provider interface.
    /// </summary>
    public interface IParamsProvider<TKey, TValue>
    {
        /// <summary>
        /// Registers provider within adn destributes all set of parametrs.
        /// </summary>
        /// <param name="paramsProvider">The objects provider.</param>
        void RegisterParamsOnParamsProvider(IParamsProvider<TKey, TValue> paramsProvider);

        /// <summary>
        /// Gets the parametrs dictionary.
        /// </summary>
        /// <value>
        /// The objects dictionary.
        /// </value>
        Dictionary<TKey, TValue> ParamsDictionary { get; }
    }
}
