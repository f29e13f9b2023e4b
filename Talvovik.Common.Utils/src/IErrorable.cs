namespace Talvovik.Common.Utils
{
    /// <summary>
    /// An object that reports errors.
    /// </summary>
    public interface IErrorable
    {
        event ErrorEventHandler<ErrorEventArgs> ErrorOccured;
    }
}
