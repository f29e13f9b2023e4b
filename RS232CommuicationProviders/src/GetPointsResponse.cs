/*
 * Parses the fixed-layout records inside controller data packets. Each constructor reads fields
 * from a byte array at an index the caller owns and advances that index past what it consumed, so
 * the caller can loop over consecutive records. RawPointDataPacket and LineDataPacket skip one
 * leading byte, read a 16-bit value, nest one PointDataPacket or five TimeStampDataPacket records,
 * and end with a direction byte mapped 0 to +1 and anything else to -1. The ToString methods
 * produce comma-separated rows that match the serializer CSV headers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RS232CommuicationProviders
{
    public class RawPointDataPacket
    {
        public ushort NumOfPoints;
        public ushort PointIndex;
        public PointDataPacket PointDataPacket;
        public short PointLineDirection;

        /// <summary>
        /// Consumes 12 bytes: one skipped byte, the point count, the point index, a six-byte
        /// PointDataPacket and a direction byte. Starting from 0, it reads the count at bytes 1-2,
        /// the index at 3-4, the point data at 5-10 and the direction at 11, leaving the index at
        /// 12.
        /// </summary>
        public RawPointDataPacket(byte[] data, ref int startingIndex)
        {
            var cpyData = new byte[2];
            Array.Copy(data, ++startingIndex, cpyData, 0, cpyData.Length);
            NumOfPoints = BitConverter.ToUInt16(cpyData, 0);
            startingIndex += 2;
            Array.Copy(data, startingIndex, cpyData, 0, cpyData.Length);
            PointIndex = BitConverter.ToUInt16(cpyData, 0);
            startingIndex += 2;
            PointDataPacket = new PointDataPacket(data, ref startingIndex);
            PointLineDirection = data[startingIndex++];
            PointLineDirection = (short)(PointLineDirection == 0 ? 1 : -1);
        }

        public override string ToString()
        {
            var strBldr = new StringBuilder();
            strBldr.AppendLine($"{NumOfPoints},{PointIndex},{PointDataPacket},{PointLineDirection}");
            return strBldr.ToString();
        }
    }

    public class LineDataPacket
    {
        private List<TimeStampDataPacket> m_dataPackets;
        public ushort LineIndex;
        public short LineDirection;
        public const int NumberOfDetectorsInLine = 5;

        /// <summary>
        /// Consumes 59 bytes: one skipped byte, a 16-bit line index, five 11-byte detector records
        /// and a direction byte. Starting at 2, the index ends at 61.
        /// </summary>
        public LineDataPacket(byte[] data, ref int startingIndex)
        {
            var index = 0;
            m_dataPackets = new List<TimeStampDataPacket>();
            var cpyData = new byte[2];
            Array.Copy(data, ++startingIndex, cpyData, 0, cpyData.Length);
            LineIndex = BitConverter.ToUInt16(cpyData, 0);
            startingIndex += 2;
            while (index < NumberOfDetectorsInLine)
            {
                var dataPacket = new TimeStampDataPacket(data, ref startingIndex);
                m_dataPackets.Add(dataPacket);
                index++;
            }
            LineDirection = data[startingIndex++];
            LineDirection = (short)(LineDirection == 0? 1:-1);                
        }

        /// <summary>
        /// One row per detector, each prefixed with the line index and ending with the direction.
        /// </summary>
        public override string ToString()
        {
            var strBldr = new StringBuilder();
            foreach (var dataPacket in m_dataPackets)
            {
                strBldr.AppendLine($"{LineIndex},{dataPacket},{LineDirection}");
                
            }
            return strBldr.ToString();
        }
    }

    public class TimeStampDataPacket
    {
        public ushort DetectorIndex;
        public uint TimeStamp;
        public float Voltage;
        public float Velocity;

        /// <summary>
        /// Consumes 11 bytes: a detector byte, a 32-bit timestamp, a 16-bit voltage divided by 1000
        /// (3300 gives 3.3) and a 32-bit velocity divided by 100. Reading past the end of the array
        /// throws, and Serialize wraps that exception.
        /// </summary>
        public TimeStampDataPacket(byte[] data, ref int startingIndex)
        {
            DetectorIndex = data[startingIndex++];
            TimeStamp = BitConverter.ToUInt32(data, startingIndex);
            startingIndex += 4;
            var volts = BitConverter.ToUInt16(data, startingIndex);
            startingIndex += 2;
            Voltage = volts*1f/1000f;
            Velocity = BitConverter.ToUInt32(data, startingIndex) * 1f / 100f;
            startingIndex += 4;
        }

        public override string ToString()
        {
            return $"{DetectorIndex},{TimeStamp},{Voltage},{Velocity}";
        }
    }

    public class PointDataPacket
    {
        public ushort DetectorIndex;
        public uint TimeStamp;
        public float Voltage;

        /// <summary>
        /// Consumes 6 bytes: a 32-bit timestamp, then a 16-bit voltage divided by 1000.
        /// </summary>
        public PointDataPacket(byte[] data, ref int startingIndex)
        {
            TimeStamp = BitConverter.ToUInt32(data, startingIndex);
            startingIndex += 4;
            var volts = BitConverter.ToUInt16(data, startingIndex);
            startingIndex += 2;
            Voltage = volts*1f/1000f;
        }

        public override string ToString()
        {
            return $"{TimeStamp},{Voltage}";
        }
    }
}
