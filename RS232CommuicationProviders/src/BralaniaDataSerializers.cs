/*
 * Turns byte packets from the motion controller into typed values and text. Each serializer either
 * gets one buffer in its constructor or collects checksum-checked packets through AddData.
 * Serialize then decodes them and raises SerializationReady with its data-type code. The abstract
 * base fixes that order: it calls SerializeInternal with the subclass's GetDataPosition offset,
 * raises the event, wraps any failure in BralaniaDataSerializationException and empties the packet
 * store whether decoding worked or not. Subclasses differ in where they read and how they scale:
 * single integers, fixed-point values divided by 100 or 1000, or lists of point and line records
 * parsed packet by packet.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RS232CommuicationProviders
{
    public class BralaniaSerializersCreator
    {
        /// <summary>
        /// Maps a data-type code to a serializer built empty, to be filled through AddData. The
        /// raw, line and point codes all share BralaniaRawDataSerializer, which parses point
        /// records. Any other code leaves serializer null and ends in the throw below.
        /// </summary>
        public static IBralaniaAtcaSerializer CreateBralaniaSerializer(byte serializerType)
        {
            IBralaniaAtcaSerializer serializer = null;
            switch (serializerType)
            {
                case BralaniaManagementCommunicationProvider.OverallSpeedSerializerType:
                    serializer = new OverallSpeedDataSerializer(serializerType);
                    break;
                case BralaniaManagementCommunicationProvider.RawDataSerializerType:
                case BralaniaManagementCommunicationProvider.LineDataSerializerType:
                case BralaniaManagementCommunicationProvider.PointDataSerializerType:
                    serializer = new BralaniaRawDataSerializer(serializerType);
                    break;
                case BralaniaManagementCommunicationProvider.TimeStampsSerializerType:
                    serializer = new TimeStampsDataSerializer(serializerType);
                    break;
                case BralaniaManagementCommunicationProvider.BralaniaVersionSerializerType:
                    serializer = new BralaniaVersionSerializer(serializerType);
                    break;
                case BralaniaManagementCommunicationProvider.ReferenceVSerializerType:
                    serializer = new BralaniaReferenceVSerializer(serializerType);
                    break;

            }

            if (serializer == null)
            {
                throw new BralaniaDataSerializationException(new Exception(), $"Serializer for Data Type: {serializerType} was not found");
            }
            return serializer;
        }
    }

    public class BralaniaDataSerializationException : Exception
    {
        /// <summary>
        /// Kept alongside the base InnerException so that InnerExceptionMessage can read it.
        /// </summary>
        private Exception m_innerException;

        public BralaniaDataSerializationException(Exception innerException, string message = "")
            : base(message, innerException)
        {
            m_innerException = innerException;
        }

        /// <summary>
        /// Null when the exception was built with a null inner exception, as AddData does.
        /// </summary>
        public string InnerExceptionMessage => m_innerException?.Message;
    }

    public abstract class BralaniaAtcaDataSerializer<T> : IBralaniaAtcaSerializer
    {
        /// <summary>
        /// Fixed-point divisor: the controller sends some values as unsigned integers scaled by
        /// 1000, so a raw 2500 means 2.5.
        /// </summary>
        public const int FLOAT_SIGN_MFACTOR = 1000;

        /// <summary>
        /// Packets keyed by arrival index. The byte[] constructor puts its buffer at key 0, and the
        /// single-value serializers read only that entry.
        /// </summary>
        protected Dictionary<int, byte[]> m_data = new Dictionary<int, byte[]>();
        private readonly byte m_serializerType;
        /// <summary>
        /// Offset that some subclasses return from GetDataPosition. Several of them pre-increment
        /// it, so their first value byte is at index 3.
        /// </summary>
        public const int DataStartPosition = 2;
        private readonly byte m_checkSum;
        /// <summary>
        /// Next key for AddData; Serialize resets it to 0 together with the packet store.
        /// </summary>
        private int m_dataIndex = 0;

        /// <summary>
        /// Code passed to SerializationReady. It starts as the constructor's type, and some
        /// subclasses overwrite it with a fixed code.
        /// </summary>
        protected byte m_serializerDataType;

        protected T m_result;

        /// <summary>
        /// Single-buffer form: the packet is stored at key 0 without the checksum test that AddData
        /// applies.
        /// </summary>
        protected BralaniaAtcaDataSerializer(byte[] data, byte checkSum = 0)
        {
            m_data.Add(0, data);
            m_checkSum = checkSum;
        }

        /// <summary>
        /// Empty form used by the factory; packets arrive later through AddData.
        /// </summary>
        protected BralaniaAtcaDataSerializer(byte serializerType)
        {
            m_serializerType = serializerType;
            m_serializerDataType = serializerType;
        }

        /// <summary>
        /// An exception from decoding or from an event handler is wrapped. The finally block
        /// empties the store after success and after failure alike. A second call without new
        /// packets therefore decodes nothing: list serializers give an empty list, and single-value
        /// ones fail on the missing packet 0.
        /// </summary>
        public virtual void Serialize()
        {
            try
            {
                SerializeInternal(GetDataPosition());
                OnSerializationReady();
            }
            catch (Exception innerEx)
            {
                throw new BralaniaDataSerializationException(innerEx, "Serialization failed.\nPossible data corruption");
            }
            finally
            {
                m_data.Clear();
                m_dataIndex = 0;
            }
        }

        /// <summary>
        /// Accepts a packet only when its last byte equals the checksum of the rest, and gives
        /// accepted packets consecutive keys from 0. An empty array throws IndexOutOfRangeException
        /// rather than the serialization exception, because there is no last byte to look up.
        /// </summary>
        public void AddData(byte[] data, byte currentDataType)
        {
            // A copy is stored so the caller can reuse its buffer.
            var dataCopy = new byte[data.Length];
            Array.Copy(data, dataCopy, data.Length);
            var checkSum = CheckSum(dataCopy, currentDataType);
            if (checkSum == dataCopy[dataCopy.Length-1])
            {
                m_data.Add(m_dataIndex, dataCopy);
                m_dataIndex++;
                return;
            }
            throw new BralaniaDataSerializationException(null, "Check Sum Operation failed.\nCorrupted Data Packet.");
        }

        /// <summary>
        /// Passes m_serializerDataType so that one handler can tell which kind of data finished.
        /// </summary>
        protected void OnSerializationReady()
        {
            SerializationReady?.Invoke(this, m_serializerDataType);
        }

        /// <summary>
        /// SerializeInternal receives the GetDataPosition value and fills m_result. PrepareResult
        /// is the hook that some overrides call after reading raw bytes, to scale them.
        /// </summary>
        protected abstract void SerializeInternal(int dataStartPosition);
        protected abstract void PrepareResult();
        public abstract T GetData();
        protected abstract int GetDataPosition();
        public abstract string GetSerializationString();

        /// <summary>
        /// Adds the type code and every byte except the last into a byte, so the sum wraps modulo
        /// 256. Example: type 5 with bytes {0x10, 0x20, 0x35} gives 5 + 16 + 32 = 53 = 0x35, which
        /// matches the last byte.
        /// </summary>
        private byte CheckSum(byte[] data, byte currentDataType)
        {
            byte retVal = 0;
            retVal += (currentDataType);
            for (int i = 0; i < data.Length - 1; i++)
            {
                retVal += (data[i]);
            }
            return retVal;
        }

        public event SerializationFinishedEventHandler SerializationReady;
    }

    class UShortDataSerializer : BralaniaAtcaDataSerializer<UInt16>
    {
        public UShortDataSerializer(byte[] data, byte checkSum = 0)
            : base(data, checkSum)
        {
        }

        public UShortDataSerializer(byte serializerType)
            : base(serializerType)
        {
        }

        /// <summary>
        /// Pre-increments the offset, so with DataStartPosition 2 it reads bytes 3 and 4 of packet
        /// 0. BitConverter uses the platform byte order (little-endian on x86), so bytes 0x34, 0x12
        /// give 4660.
        /// </summary>
        protected override void SerializeInternal(int dataStartPosition)
        {
            const byte sizeInBytes = 2;
            var valueInBytes = new Byte[sizeInBytes];
            Array.Copy(m_data[0], ++dataStartPosition, valueInBytes, 0, valueInBytes.Length);
            m_result = BitConverter.ToUInt16(valueInBytes, 0);
            PrepareResult();
        }

        protected override void PrepareResult()
        { }

        public override UInt16 GetData()
        {
            return m_result;
        }

        protected override int GetDataPosition()
        {
            return UShortDataSerializer.DataStartPosition;
        }

        public override string GetSerializationString()
        {
            return m_result.ToString();
        }
    }

    class FloatDataSerializer : BralaniaAtcaDataSerializer<float>
    {
        public FloatDataSerializer(byte[] data, byte checkSum = 0)
            : base(data, checkSum)
        { }

        public FloatDataSerializer(byte serializerType)
            : base(serializerType)
        {
        }

        /// <summary>
        /// Reads bytes 1 to 4 of packet 0 as an unsigned integer and divides by FLOAT_SIGN_MFACTOR,
        /// so a raw 12345 becomes 12.345. PrepareResult is empty here, so the scaling happens
        /// inline.
        /// </summary>
        protected override void SerializeInternal(int dataStartPosition)
        {
            const byte sizeInBytes = 4;
            var valueInBytes = new Byte[sizeInBytes];
            Array.Copy(m_data[0], dataStartPosition, valueInBytes, 0, valueInBytes.Length);
            var result = BitConverter.ToUInt32(valueInBytes, 0);
            m_result = result *1f / FLOAT_SIGN_MFACTOR;
            PrepareResult();
        }

        protected override void PrepareResult()
        { }

        public override float GetData()
        {
            return m_result;
        }

        protected override int GetDataPosition()
        {
            return 1;
        }

        public override string GetSerializationString()
        {
            return m_result.ToString();
        }
    }

    class Uint32DataSerializer : BralaniaAtcaDataSerializer<uint>
    {
        public Uint32DataSerializer(byte[] data, byte checkSum = 0)
            : base(data, checkSum)
        {
        }

        public Uint32DataSerializer(byte serializerType)
            : base(serializerType)
        {
        }

        /// <summary>
        /// Reads the same bytes 1 to 4 as FloatDataSerializer but keeps the raw unsigned value
        /// without scaling.
        /// </summary>
        protected override void SerializeInternal(int dataStartPosition)
        {
            const byte sizeInBytes = 4;
            var valueInBytes = new Byte[sizeInBytes];
            Array.Copy(m_data[0], dataStartPosition, valueInBytes, 0, valueInBytes.Length);
            m_result = BitConverter.ToUInt32(valueInBytes, 0);
            PrepareResult();
        }

        protected override void PrepareResult()
        { }

        public override UInt32 GetData()
        {
            return m_result;
        }

        protected override int GetDataPosition()
        {
            return 1;
        }

        public override string GetSerializationString()
        {
            return m_result.ToString();
        }
    }

    public class BralaniaRawDataSerializer : BralaniaAtcaDataSerializer<List<RawPointDataPacket>>
    {
        public BralaniaRawDataSerializer(byte[] data, byte checkSum = 0)
            : base(data, checkSum)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.RawDataSerializerType;
            m_result = new List<RawPointDataPacket>();
        }

        /// <summary>
        /// Keeps the caller's code as m_serializerDataType, so the event reports raw, line or
        /// point, whichever the factory was given.
        /// </summary>
        public BralaniaRawDataSerializer(byte serializerType)
            : base(serializerType)
        {
            m_result = new List<RawPointDataPacket>();
        }

        /// <summary>
        /// Parses every buffered packet from index 0 and ignores dataStartPosition. Each
        /// RawPointDataPacket consumes 12 bytes, and the loop stops when the index reaches the
        /// final checksum byte: a 25-byte packet yields records at 0 and 12 and stops at 24.
        /// </summary>
        protected override void SerializeInternal(int dataStartPosition)
        {
            // Cleared first, so records from an earlier Serialize are not kept.
            m_result.Clear();
            foreach (var data in m_data)
            {
                var i = 0;
                var packet = data.Value;
                while (i < packet.Length - 1)
                {
                    var dataPacket = new RawPointDataPacket(packet, ref i);
                    m_result.Add(dataPacket);
                }
            }
        }

        protected override void PrepareResult()
        { }

        public override List<RawPointDataPacket> GetData()
        {
            return m_result;
        }

        protected override int GetDataPosition()
        {
            return 0;
        }

        public override string GetSerializationString()
        {
            return ToString();
        }

        /// <summary>
        /// The header has five columns. Each record's ToString supplies count, index, timestamp,
        /// voltage and direction in that order, one line per record.
        /// </summary>
        public override string ToString()
        {
            var strBldr = new StringBuilder();
            strBldr.AppendLine("Num of Points,Point Num,Time Stamp,Voltage,Direction");
            foreach (var rawPointDataPacket in m_result)
            {
                strBldr.Append(rawPointDataPacket.ToString());
            }

            return strBldr.ToString();
        }
    }

    public class TimeStampsDataSerializer : BralaniaAtcaDataSerializer<List<LineDataPacket>>
    {
        public TimeStampsDataSerializer(byte[] data, byte checkSum)
            : base(data, checkSum)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.TimeStampsSerializerType;
            m_result = new List<LineDataPacket>();
        }

        public TimeStampsDataSerializer(byte serializerType)
            : base(serializerType)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.TimeStampsSerializerType;
            m_result = new List<LineDataPacket>();
        }

        /// <summary>
        /// Unlike the raw serializer, each packet is parsed from DataStartPosition 2. Every
        /// LineDataPacket consumes 59 bytes, so a packet with one line record is 2 + 59 + 1
        /// checksum byte = 62 bytes long.
        /// </summary>
        protected override void SerializeInternal(int dataStartPosition)
        {
            this.m_result.Clear();
            foreach (var data in m_data)
            {
                int i = dataStartPosition;
                var packet = data.Value;
                while (i < packet.Length-1)
                {
                    var dataPacket = new LineDataPacket(packet, ref i);
                    m_result.Add(dataPacket);
                }
            }
        }

        protected override void PrepareResult()
        { }

        public override List<LineDataPacket> GetData()
        {
            return m_result;
        }

        protected override int GetDataPosition()
        {
            return DataStartPosition;
        }

        public override string GetSerializationString()
        {
            return ToString();
        }
        
        /// <summary>
        /// Each line record expands to five rows, one per detector, under the six-column header.
        /// </summary>
        public override string ToString()
        {
            var strBldr = new StringBuilder();
            strBldr.AppendLine("Scan,Detector,Time Stamp,Voltage,Velocity(mm/sec),Direction");
            foreach (var lineDataPacket in m_result)
            {
                strBldr.Append(lineDataPacket.ToString());
            }
            return strBldr.ToString();
        }

    }

    class BralaniaUInt16DataSerializer : BralaniaAtcaDataSerializer<UInt16>
    {
        public BralaniaUInt16DataSerializer(byte[] data, byte checkSum = 0)
            : base(data, checkSum)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.ReferenceVSerializerType;
        }

        public BralaniaUInt16DataSerializer(byte serializerType)
            : base(serializerType)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.ReferenceVSerializerType;
        }

        /// <summary>
        /// Offset 4 is pre-incremented, so the value comes from bytes 5 and 6 of packet 0.
        /// </summary>
        protected override void SerializeInternal(int dataStartPosition)
        {
            const byte sizeInBytes = 2;
            var valueInBytes = new Byte[sizeInBytes];
            Array.Copy(m_data[0], ++dataStartPosition, valueInBytes, 0, valueInBytes.Length);
            m_result = BitConverter.ToUInt16(valueInBytes, 0);
            PrepareResult();
        }

        protected override void PrepareResult()
        { }

        public override UInt16 GetData()
        {
            return m_result;
        }

        protected override int GetDataPosition()
        {
            return 4;
        }

        /// <summary>
        /// Goes through ToString, which this class does not override; BralaniaReferenceVSerializer
        /// overrides it to return the number.
        /// </summary>
        public override string GetSerializationString()
        {
            return ToString();
        }
    }

    class BralaniaReferenceVSerializer : BralaniaUInt16DataSerializer
    {
        public BralaniaReferenceVSerializer(byte[] data, byte checkSum = 0)
            : base(data, checkSum)
        { }

        public BralaniaReferenceVSerializer(byte serializerType)
            : base(serializerType)
        { }

        public override string ToString()
        {
            return m_result.ToString();
        }
    }

    class BralaniaVersionSerializer : BralaniaFloatSerializer
    { 
        public BralaniaVersionSerializer(byte[] data, byte checkSum)
            : base(data, checkSum)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.BralaniaVersionSerializerType;
        }

        public BralaniaVersionSerializer(byte serializerType)
            : base(serializerType)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.BralaniaVersionSerializerType;
        }

        /// <summary>
        /// Replaces the base division by 100 with division by 1000, so a raw 1050 reads as 1.05.
        /// </summary>
        protected override void PrepareResult()
        {
            m_result = m_rawValue * 1f / FLOAT_SIGN_MFACTOR;
        }

        public override string ToString()
        {
            return m_result.ToString();
        }
    }

    class BralaniaFloatSerializer : BralaniaAtcaDataSerializer<float>
    {
        /// <summary>
        /// Unscaled value from the wire, kept so that PrepareResult overrides can choose their own
        /// divisor.
        /// </summary>
        protected uint m_rawValue;
        /// <summary>
        /// The constructors are protected, so only subclasses such as the version and overall-speed
        /// serializers create it.
        /// </summary>
        protected BralaniaFloatSerializer(byte[] data, byte checkSum)
            : base(data, checkSum)
        { }

        protected BralaniaFloatSerializer(byte serializerType)
            : base(serializerType)
        {
        }

        /// <summary>
        /// Reads bytes 5 to 8 of packet 0 (offset 4, pre-incremented), then PrepareResult scales
        /// the raw value.
        /// </summary>
        protected override void SerializeInternal(int dataStartPosition)
        {
            const byte sizeInBytes = 4;
            var valueInBytes = new Byte[sizeInBytes];
            Array.Copy(m_data[0], ++dataStartPosition, valueInBytes, 0, valueInBytes.Length);
            m_rawValue = BitConverter.ToUInt32(valueInBytes, 0);
            PrepareResult();
        }

        protected override void PrepareResult()
        {
            // Default scaling divides by 100, so a raw 2500 gives 25.
            m_result = m_rawValue * 1f / 100f;
        }

        public override float GetData()
        {
            return m_result;
        }

        protected override int GetDataPosition()
        {
            return 4;
        }

        public override string GetSerializationString()
        {
            return ToString();
        }
    }

    /// <summary>
    /// Uses the inherited bytes 5 to 8 and the division by 100; only the reported type code and
    /// ToString differ.
    /// </summary>
    class OverallSpeedDataSerializer : BralaniaFloatSerializer
    {
        private uint m_innerResult;
        public OverallSpeedDataSerializer(byte[] data, byte checkSum)
            : base(data, checkSum)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.OverallSpeedSerializerType;
        }

        public OverallSpeedDataSerializer(byte serializerType)
            : base(serializerType)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.OverallSpeedSerializerType;
        }

        public override string ToString()
        {
            return m_result.ToString();
        }
    }
    public class UShortArraySerializer : BralaniaAtcaDataSerializer<List<ushort>>
    {
        public UShortArraySerializer(byte[] data, byte checkSum = 0)
            : base(data, checkSum)
        {
            m_serializerDataType = BralaniaManagementCommunicationProvider.RawDataSerializerType;
            // The list is cleared on each Serialize, so it holds the three entries of the last one.
            m_result = new List<ushort>();
        }

        /// <summary>
        /// Reads three consecutive 16-bit values from bytes 0-1, 2-3 and 4-5 with no skipped
        /// leading byte, so packet 0 needs at least six bytes.
        /// </summary>
        protected override void SerializeInternal(int dataStartPosition)
        {
            const byte sizeInBytes = 2;

            m_result.Clear();
            var valueInBytes = new Byte[sizeInBytes];
            var src = m_data[0];
            Array.Copy(src, dataStartPosition, valueInBytes, 0, valueInBytes.Length);
            m_result.Add(BitConverter.ToUInt16(valueInBytes, 0));
            dataStartPosition += sizeInBytes;
            Array.Copy(src, dataStartPosition, valueInBytes, 0, valueInBytes.Length);
            m_result.Add(BitConverter.ToUInt16(valueInBytes, 0));
            dataStartPosition += sizeInBytes;
            Array.Copy(src, dataStartPosition, valueInBytes, 0, valueInBytes.Length);
            m_result.Add(BitConverter.ToUInt16(valueInBytes, 0));
            PrepareResult();
        }

        protected override void PrepareResult()
        { }

        public override List<ushort> GetData()
        {
            return m_result;
        }

        protected override int GetDataPosition()
        {
            return 0;
        }

        /// <summary>
        /// Returns an empty string; RobotController reads these values through GetData instead.
        /// </summary>
        public override string GetSerializationString()
        {
            return "";
        }
    }
}
