namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Identifies an initialization object by its group and its own ID.
    /// </summary>
    public interface IInitializationIdentityObject
    {
        string GroupIDString { get; }

        string IDString { get; }

        int GroupID { get; }

        int ID { get; }
    }
}
