/*
 * Four message kinds; with no explicit values they are 0 to 3 in order.
 */
namespace RS232CommuicationProviders
{
    public enum Message_Type
    {
        DoNotTakeData,
        SyncWithHost,
        GiveData,
        TakeData
    }

    
}
