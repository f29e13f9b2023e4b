/*
 * Carries a sent command string and two packet counts, total and received. The values are set only
 * in the constructor and exposed through read-only properties.
 */
using System;

namespace RS232CommuicationProviders
{
    public class ReceivedPacketsEventArgs : EventArgs
    {
        private readonly string m_sentCommand;
        private int m_totalPackets;
        private int m_receivedPackets;

        public ReceivedPacketsEventArgs(string sentCommand,
            int totalPackets,
            int receivedPackets)
        {
            m_sentCommand = sentCommand;
            m_totalPackets = totalPackets;
            m_receivedPackets = receivedPackets;
        }

        public int TotalPackets => m_totalPackets;
        public int ReceivedPackets => m_receivedPackets;

        public string SentCommand => m_sentCommand;
    }
}
