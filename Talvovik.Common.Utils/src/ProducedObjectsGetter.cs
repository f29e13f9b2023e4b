namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a produced objects getter
    /// </summary>
    /// <typeparam name="T">Produced object type</typeparam>
    public delegate T ProducedObjectsGetter<T>();
}
