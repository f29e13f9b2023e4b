using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Forwards the errors of the errorables registered with it.
    /// </summary>
    public interface IErrorableComposite : IErrorable
    {
        List<IErrorable> Errorables { get; }

        void RegisterErrorable(IErrorable errorable);

        void UnRegisterErrorable(IErrorable errorable);
    }
}
