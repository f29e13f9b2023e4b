namespace Talvovik.Common.Interfaces
{
    /// <summary>
    /// This class provides relative raw data.
    /// In sending raw data it contains the data to send in all formats (string, char array and byte array).
    /// In receiving raw data, it contains the result in all formats (string, char array and byte array). Only one value needs to be supported by the object listening to the event of data is recieved.
    /// </summary>
    public class RawDataSenderHandlerArgs
    {
        /// <summary>
        /// Constructor. Sets the raw data in whatever format is provided.
        /// All formats are optional. Depends on the functionality being offered by the sending or receiving implementing objects.
        /// </summary>
        /// <param name="originalDataSender">The object sending the data. Needs to support the interface the event handling function was subscribed to.</param>
        /// <param name="rawDataString">The raw string data.</param>
        /// <param name="rawDataChars">The raw data as character array.</param>
        /// <param name="rawDataBytes">The raw data as byte array.</param>
        public RawDataSenderHandlerArgs(IRawDataSender originalDataSender, string rawDataString, char[] rawDataChars, byte[] rawDataBytes)
        {
            // Every format may be null. A listener should read only the format its sender fills
            // and check for null before using it.
            m_rawDataString = rawDataString;
            // The sender is kept as given, so a handler can reply on the same IRawDataSender it
            // received from.
            m_originalDataSender = originalDataSender;
            m_rawDataChars = rawDataChars;
            // The arrays are stored by reference, so changes made to them after construction show
            // through RawDataBytes and RawDataChars.
            m_rawDataBytes = rawDataBytes;
        }

        /// <summary>
        /// Raw data in string format. At time of writing used in sending data.
        /// </summary>
        public string RawDataString 
        { 
            get
            {
                return m_rawDataString;
            }
        }

        /// <summary>
        /// The object sending the raw data.
        /// </summary>
        public IRawDataSender OriginalDataSender
        {
            get
            {
                return m_originalDataSender;
            }
        }

        /// <summary>
        /// Raw data. In character format.
        /// </summary>
        public char[] RawDataChars
        {
            get
            {
                return m_rawDataChars;
            }
        }

        /// <summary>
        /// Raw data. In byte format. At time of writing used in receiving raw data.
        /// </summary>
        public byte[] RawDataBytes
        {
            get
            {
                return m_rawDataBytes;
            }
        }

        /// <summary>
        /// The raw data in string format.
        /// </summary>
        private readonly string m_rawDataString;

        /// <summary>
        /// The sender of the raw data.
        /// </summary>
        private readonly IRawDataSender m_originalDataSender;

        /// <summary>
        /// Raw data. In character format.
        /// </summary>
        private readonly char[] m_rawDataChars;

        /// <summary>
        /// Raw data. In byte format.
        /// </summary>
        private readonly byte[] m_rawDataBytes;
    }
}
