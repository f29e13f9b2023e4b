/*
 * Declares the contracts for collecting byte blocks tagged with a data type and serializing them.
 * Completion is reported through SerializationReady, which passes the serializer and the data
 * type.
 */
namespace RS232CommuicationProviders
{
    public interface IBralaniaAtcaSerializer
    {
       event SerializationFinishedEventHandler SerializationReady;
        void Serialize();
        string GetSerializationString();
        void AddData(byte[] data, byte currentDataType);
    }

    public interface IRS232DataSerializationManager
    {
        event SerializationFinishedEventHandler SerializationReady;
        void AddData(byte[] data, byte dataType);
        void RunSerialization();
        void SignalReadyForSerialization();
    }

    public delegate void SerializationFinishedEventHandler(IBralaniaAtcaSerializer dataSerializer, byte dataType);
    public delegate void ReceivedPacketsEventHandler(ReceivedPacketsEventArgs args);
}
