using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// An object that can be initialized, terminated and restarted.
    /// </summary>
    public interface IInitializableObject : IDisposable
    {
        void Init();

        void Terminate();

        void Restart();
    }
}
