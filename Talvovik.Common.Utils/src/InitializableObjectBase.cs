/*
 * Base for initializable objects: Restart is Terminate followed by Init of the derived class, and
 * Dispose does nothing unless overridden.
 */
namespace Talvovik.Common.Utils
{
    public abstract class InitializableObjectBase : IInitializableObject
    {
        #region IInitializableObject Members
        public abstract void Init();
        public abstract void Terminate();

        public void Restart()
        {
            Terminate();
            Init();
        }

        public virtual void Dispose()
        {
        }
        #endregion
    }

}
