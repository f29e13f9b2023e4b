namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a produced objcts processor.
    /// </summary>
    /// <typeparam name="T">The objcst to be process</typeparam>
    /// <param name="objectToProcess">the objcst ro be process</param>
    public delegate void ProducedObjectsProcessor<T>(T objectToProcess);
}
