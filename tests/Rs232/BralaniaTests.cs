/*
 * Drives the acquisition board controller against a device played on a pty pair and checks that
 * each request's result comes back through the callback given to the constructor. OnReady may run
 * on the controller's own thread. It appends the serializer and its data type under one lock, then
 * signals an auto-reset event. Next waits on that event and reads the newest serializer's string,
 * so each request in the tests is followed by the Next that collects its answer. The second test
 * plays the board with a script that splits its reply across two writes.
 */
using System.Collections.Generic;
using System.Threading;
using RS232CommuicationProviders;
using Xunit;

namespace Talvovik.Tests.Rs232
{
    /// <summary>The acquisition board; its data sets arrive through the constructor's callback.</summary>
    public class BralaniaTests
    {
        /// <summary>
        /// Results and their data types are appended together under the same lock, so the same
        /// index in both lists belongs to one delivery; the tests only read the last entry of each.
        /// </summary>
        readonly List<IBralaniaAtcaSerializer> m_results = new List<IBralaniaAtcaSerializer>();
        readonly List<byte> m_types = new List<byte>();
        /// <summary>
        /// One Set lets exactly one WaitOne through and then resets, so two deliveries before a
        /// wait collapse into a single signal, and Next then reads only the newest.
        /// </summary>
        readonly AutoResetEvent m_ready = new AutoResetEvent(false);

        void OnReady(IBralaniaAtcaSerializer serializer, byte dataType)
        {
            lock (m_results)
            {
                m_results.Add(serializer);
                m_types.Add(dataType);
            }
            m_ready.Set();
        }

        string Next()
        {
            // Fails the test after five seconds without a delivery instead of blocking forever.
            Assert.True(m_ready.WaitOne(5000), "no data set arrived");
            lock (m_results)
                return m_results[m_results.Count - 1].GetSerializationString();
        }

        [Fact]
        public void ConfiguresAcquiresAndDeliversDataSets()
        {
            using (var device = new SerialDevice("BRALANIA"))
            {
                var board = new BRALANIAController(OnReady, SerialDevice.OpenLogger());
                var packets = new List<ReceivedPacketsEventArgs>();
                board.PacketsReceived += args => { lock (packets) packets.Add(args); };
                board.OpenSerialPort(device.Port);

                // The call itself returns an empty string; the version text arrives afterwards as
                // the next data set.
                Assert.Equal("", board.GetControllerVersion());
                Assert.Equal("3.5", Next());

                board.SetGain(7);
                board.SetLinesNumber(2);
                board.SetPercentOfPeaks(50);
                board.SetDilute(300);
                // The settings above are sent first; arming acquisition then produces the line
                // data set read by Next.
                board.SetReadyToDataAcquisition();
                string lines = Next();
                // 2 lines of 5 detectors: detector 3 of line 2 has stamp 2003, 0.307 V (gain 7), 12.5 mm/s
                Assert.Contains("2,3,2003,0.307,12.5,1", lines);
                // One header line plus one line per detector: 1 + 2 lines × 5 detectors = 11
                // lines.
                Assert.Equal(1 + 2 * 5, lines.Trim().Split('\n').Length);

                // With the first argument false, the set is reported with the raw-data type; the
                // same call with true gives the point-data type.
                board.GetRawData(false, 4, 100);
                string raw = Next();
                Assert.Contains("3,2,2,0.102,1", raw);
                Assert.Equal(BralaniaManagementCommunicationProvider.RawDataSerializerType, m_types[m_types.Count - 1]);

                board.GetRawData(true, 4, 200);
                Assert.Contains("3,2,2,0.202,1", Next());
                Assert.Equal(BralaniaManagementCommunicationProvider.PointDataSerializerType, m_types[m_types.Count - 1]);
                board.GetSingleSensorRawData(5, 1000, 300);
                Assert.Contains("3,3,1003,0.303,-1", Next());
                Assert.Equal(BralaniaManagementCommunicationProvider.LineDataSerializerType, m_types[m_types.Count - 1]);

                board.GetDataReferenceSignal();
                Assert.Equal("1234", Next());
                board.StopAcquisition();
                Assert.Equal("12.5", Next());
                lock (packets)
                {
                    // Counts come from PacketsReceived: the raw-data reply was counted as three
                    // packets, all three received.
                    Assert.Contains(packets, p => p.SentCommand == "Last Sent Command: GET_RAW_DATA" && p.TotalPackets == 3 && p.ReceivedPackets == 3);
                    Assert.Contains(packets, p => p.SentCommand == "Last Sent Command: GET_SINGLE_SENSOR_RAW_DATA");
                }
                board.CloseSerialPort();
            }
        }

        /// <summary>A board whose version packet reaches the port in two pieces, as a serial line may deliver it.</summary>
        [Fact]
        public void APacketArrivingInPiecesIsReadWhole()
        {
            // The script answers the probe that starts with two 255 bytes, and answers anything
            // else with its packet in two writes separated by a short sleep, so the controller
            // must join the pieces before parsing.
            const string board = "-c \"import os, sys, time\nfd = os.open(sys.argv[1], os.O_RDWR | os.O_NOCTTY)\n" +
                                 "body = bytes([0, 1, 0, 1, 0]) + (3500).to_bytes(4, 'little')\npacket = bytes([8]) + body + bytes([(8 + sum(body)) % 256])\n" +
                                 "while True:\n    data = os.read(fd, 100)\n    if data[:2] == bytes([255, 255]):\n        os.write(fd, b'\\rA')\n" +
                                 "    else:\n        os.write(fd, b'O')\n        time.sleep(0.05)\n        os.write(fd, packet[:4])\n        time.sleep(0.01)\n        os.write(fd, packet[4:])\" {0}";
            // The {0} in the arguments becomes the far end of the pty pair.
            using (var device = new SerialDevice("python3", board))
            {
                var controller = new BRALANIAController(OnReady, SerialDevice.OpenLogger());
                controller.OpenSerialPort(device.Port);
                controller.GetControllerVersion();
                Assert.Equal("3.5", Next());
                controller.CloseSerialPort();
            }
        }
    }
}
