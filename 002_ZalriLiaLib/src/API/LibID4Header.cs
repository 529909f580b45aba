/*
 * Builds and parses frames made of an eight-byte serial prefix, an eight-byte header and a message
 * body. Header bytes 2 to 7 hold object id, payload type, command, message length, device response
 * and client id, and bytes 0 and 1 are written as zero. To send, a SetHeaderData overload or
 * SetRunHeaderData fills the fields, GetPayload serializes header plus body and GetSocketBuffer
 * puts the serial in front. To receive, GetHeader splits off the serial and the private
 * constructor decodes the header and copies the body; for the runtime object it also splits the
 * body into CRC-checked structures. Failures are recorded in Errors instead of being thrown.
 */
using ZalriLia.Lib.Models.MasterData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalriLia.Lib.API
{
    public class LibID4Header
    {
        public string Serial { get; set; }
        public string Topic { get; set; }

        public ushort MsgCount { get; set; }
        public byte ObjectId { get; set; }

        /// <summary>
        /// Commands > 0
        /// returns is response/structure
        /// </summary>
        public bool IsCommand { get { return Command > 0; } }
        /// <summary>
        /// Client Id
        /// </summary>
        public byte ClientId { get; set; }

        /// <summary>
        /// Topic of the object id
        /// </summary>
        public EnumMqttDefaultTopics GetServerIdx()
        {
            return GetCommand(ObjectId);
        }

        /// <summary>
        /// Message Length
        /// </summary>
        public byte MessageLenght { get; set; }

        /// <summary>
        /// Device response
        /// </summary>
        public EnumDeviceResponse DeviceResponse { get; set; }

        /// <summary>
        /// Payload
        /// </summary>
        public byte[] Payload { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        public byte[] Message { get; set; }

        /// <summary>
        /// Command
        /// </summary>
        public byte Command { get; set; }

        public EnumPayloadType PayloadType { get; set; }

        /// <summary>
        /// Runtime structures keyed by the first byte of each structure header; each value is the
        /// 4-byte structure header followed by its body. _SetRunStructures fills it, and
        /// GetRunHeaderIdx replaces it with a single entry.
        /// </summary>
        public Dictionary<byte, byte[]> CurrentRunStructures { get; private set; } = new Dictionary<byte, byte[]>();

        /// <summary>
        /// These defaults let GetPayload run on a fresh instance: with an empty Message and
        /// MessageLenght 0 it yields just the 8 header bytes.
        /// </summary>
        public LibID4Header()
        {
            Payload = new byte[8];
            Message = new byte[0];
            Errors = string.Empty;
            PayloadType = EnumPayloadType.Read;
        }

        public LibID4Header(string serial) :this()
        {
           
            Serial = serial;
        }

        /// <summary>
        /// Splits Message into MessageLenght records. Each record is a 4-byte header (id, body
        /// length, CRC16 read with BitConverter in platform byte order) followed by its body. A
        /// record is stored, as header plus body, only when the Kermit CRC of the body matches, its
        /// id is above zero and the id is not yet present, so the first valid copy of an id wins.
        /// Example: Message 05 02 c0 c1 aa bb with MessageLenght 1 stores key 5 with all six bytes,
        /// if the CRC of aa bb equals the value read from c0 c1.
        /// </summary>
        private void _SetRunStructures()
        {
            try
            {
                var kermitCrc16 = new Crc16Ccitt(Crc16Mode.CcittKermit);
                if (ObjectId == (byte)EnumMqttDefaultTopics.OBJ_RUNTIME)
                {
                    if (Message != null && Message.Length > 0)
                    {
                        int currentIdx = 0;
                        for (int i = 0; i < MessageLenght; i++)
                        {
                            List<byte> allStruct = new List<byte>();

                            byte[] header = new byte[4];
                            // When fewer than 4 bytes remain, the index does not move, so every
                            // remaining iteration does nothing.
                            if (Message.Length >= currentIdx + header.Length)
                            {
                                Array.Copy(Message, currentIdx, header, 0, header.Length);
                                byte structureLenght = header[1];
                                // A zero-length record uses up only its 4 header bytes, but it
                                // still counts toward the MessageLenght loop total.
                                if (structureLenght == 0x00)
                                {
                                    currentIdx += header.Length;
                                    continue;
                                }
                                ushort crc16 = BitConverter.ToUInt16(header, 2);
                                allStruct.AddRange(header);
                                currentIdx += header.Length;
                                byte[] buffer = new byte[structureLenght];
                                if (Message.Length >= currentIdx + structureLenght)
                                {
                                    Array.Copy(Message, currentIdx, buffer, 0, structureLenght);

                                    if (kermitCrc16.ComputeChecksum(buffer) == crc16)
                                    {
                                        allStruct.AddRange(buffer);
                                        if (header[0] > 0 && !CurrentRunStructures.ContainsKey(header[0]))
                                        {
                                            CurrentRunStructures.Add(header[0], allStruct.ToArray());
                                        }
                                    }
                                    // Moving past the body even when the CRC fails keeps the
                                    // following records aligned.
                                    currentIdx += structureLenght;
                                }
                            }
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                // This assigns rather than appends, so any earlier error text is replaced.
                Errors = "_SetRunStructures" + ex.Message;
            }

        }

        /// <summary>
        /// Builds the buffer 
        /// serial + payload
        /// </summary>
        /// <returns></returns>
        public byte[] GetSocketBuffer()
        {
            var arrPlayload = GetPayload();
            // An empty Serial, or a GetPayload that failed and returned an empty array, gives an
            // empty result.
            if (!string.IsNullOrEmpty(Serial) && arrPlayload.Length > 0)
            {

                byte[] arrSerial = Encoding.UTF8.GetBytes(Serial);
                Array.Resize(ref arrSerial, arrSerial.Length + arrPlayload.Length);
                // The payload is written at offset 8, the same split point GetHeader uses, so
                // Serial is expected to encode to exactly eight UTF-8 bytes. Example: serial
                // "AB12CD34" plus a 10-byte payload gives an 18-byte buffer.
                Array.Copy(arrPlayload, 0, arrSerial, 8, arrPlayload.Length);
                return arrSerial;
            }
            return new byte[0];
        }
        public string Errors { get; set; }
        public bool HasErrors { get { return !string.IsNullOrWhiteSpace(Errors); } }

        /// <summary>
        /// CMD Packages
        /// </summary>
        /// <param name="structure"></param>
        /// <param name="clientId"></param>
        public void SetHeaderData(LibMqttDataCommand structure, byte? clientId = null)
        {
            // ClientId keeps its previous value unless clientId is given.
            if (clientId.HasValue)
            {
                this.ClientId = clientId.Value;
            }
            PayloadType = EnumPayloadType.Write;
            // A null structure still switches PayloadType to Write, but it leaves the command,
            // object id and message as they were.
            if (structure != null)
            {
                Command = structure.Command;
                // Object id 0 with an empty message makes GetPayload emit only the 8 header bytes,
                // with the command in byte 4.
                ObjectId = 0;
                Message = new byte[0];
                MessageLenght = 0;
            }
        }

        /// <summary>
        /// RAW Payload
        /// </summary>
        /// <param name="structure"></param>
        /// <param name="clientId"></param>
        public void SetHeaderData(IDynamicStructure structure, byte? clientId = null)
        {
            if (clientId.HasValue)
            {
                this.ClientId = clientId.Value;
            }
            // Direction 0 maps to Write, and any other value maps to Read.
            PayloadType = structure.MqttTopic.Direction == 0 ? EnumPayloadType.Write : EnumPayloadType.Read;
            // The byte cast keeps only the low 8 bits, so a 300-byte buffer records length 44
            // while GetPayload still copies all 300 bytes.
            MessageLenght = (byte)structure.Buffer.Length;
            ObjectId = (byte)structure.Obj;
            Message = structure.Buffer;

        }

        /// <summary>
        /// For runtime frames MessageLenght is a structure count, not a byte count, and
        /// _SetRunStructures loops that many times. ClientId and Command keep their previous
        /// values.
        /// </summary>
        public void SetRunHeaderData(byte[] payload, byte structureCounter)
        {
            Message = payload;
            ObjectId = (byte)EnumMqttDefaultTopics.OBJ_RUNTIME;
            MessageLenght = structureCounter;
            PayloadType = EnumPayloadType.Read;
        }
        public void SetHeaderData(byte[] payload, EnumPayloadType payloadType, EnumMqttDefaultTopics obj, byte? clientId = null)
        {
            if (clientId.HasValue)
            {
                ClientId = clientId.Value;
            }

            PayloadType = payloadType;
            Message = payload;
            MessageLenght = (byte)payload.Length;
            ObjectId = (byte)obj;

        }

        /// <summary>
        /// Serializes the header and body into 8 + Message.Length bytes, leaving bytes 0 and 1
        /// zero. Example: ObjectId 3 with a 2-byte Message gives a 10-byte array with the body at
        /// offsets 8 and 9. A null Message ends in the catch and returns an empty array.
        /// </summary>
        public byte[] GetPayload()
        {
            try
            {
                byte[] buffer = new byte[8 + Message.Length];

                buffer[2] = ObjectId;
                buffer[3] = (byte)PayloadType;
                buffer[4] = Command;
                buffer[5] = MessageLenght;
                buffer[6] = (byte)DeviceResponse;
                buffer[7] = ClientId;

                // The body is copied whenever MessageLenght is non-zero and uses Message.Length,
                // so a runtime frame, whose length field counts structures, still carries its
                // whole body.
                if (MessageLenght > 0)
                    Array.Copy(Message, 0, buffer, 8, Message.Length);

                return buffer;

            }
            catch
            {
                return new byte[0];
            }
        }
        /// <summary>
        /// Defines the Response Header for Mosquitto broker
        /// </summary>
        /// <param name="serial"> Device Serial</param>
        /// <param name="payload">Number Of Bytes in Receive Buffer</param>
        private LibID4Header(string serial, byte[] payload): this()
        {
            Serial = serial;
            // A null payload or one shorter than 8 bytes leaves only the constructor defaults plus
            // an error text. Exactly 8 bytes decodes the header and leaves Message empty.
            if (payload != null && payload.Length >=8)
            {
                ObjectId = payload[2];
                PayloadType = GetPayloadType(payload[3]);
                Command = payload[4];
                MessageLenght = payload[5];
                DeviceResponse = GetResponse(payload[6]);
                ClientId = payload[7];
                if (payload.Length > 8)
                {
                    try
                    {
                        // Ordinary objects take exactly MessageLenght body bytes; if the payload
                        // is shorter, Array.Copy throws and the message ends up in Errors. The
                        // runtime object takes every remaining byte because its length field
                        // counts structures.
                        if (GetServerIdx() != EnumMqttDefaultTopics.OBJ_RUNTIME)
                        {
                            Message = new byte[MessageLenght];
                            Array.Copy(payload, 8, Message, 0, MessageLenght);
                        }
                        else
                        {
                            Message = new byte[payload.Length - 8];
                            Array.Copy(payload, 8, Message, 0, Message.Length);
                            _SetRunStructures();
                        }

                    }
                    catch (Exception ex)
                    {

                        Errors = "Handling payload error: " + ex.Message;
                    }
                }
            }
            else
            {
                Errors = "Header not compliant with NORROVAN specifications";
            }
        }



        public EnumDeviceResponse GetResponse(byte value)
        {

            try
            {
                // Only NAK and ACK are accepted; every other byte becomes NAN.
                if (value == (byte)EnumDeviceResponse.NAK || value == (byte)EnumDeviceResponse.ACK)
                {
                    return (EnumDeviceResponse)value;
                }
                return EnumDeviceResponse.NAN;
        }
            catch (Exception ex)
            {
                Errors += "Response ERROR " + ex.Message + "." + Environment.NewLine;
                return EnumDeviceResponse.NAN;
        }
        }

        /// <summary>
        /// The value is cast directly, so a number with no named member becomes an unnamed enum
        /// value.
        /// </summary>
        public EnumMqttDefaultTopics GetCommand(int value)
        {
            try
            {
                return (EnumMqttDefaultTopics)value;
            }
            catch (Exception ex)
            {
                Errors += "Command ERROR " + ex.Message + "." + Environment.NewLine;
                return EnumMqttDefaultTopics.UNKNOWN;
            }
        }

        /// <summary>
        /// Same direct cast as GetCommand, so unnamed values pass through as they are.
        /// </summary>
        public EnumPayloadType GetPayloadType(byte value)
        {
            try
            {
                return (EnumPayloadType)value;
            }
            catch (Exception ex)
            {
                Errors += "Payload Type ERROR " + ex.Message + "." + Environment.NewLine;
                return EnumPayloadType.Read;
            }
        }


        /// <summary>
        /// Get the header 
        /// The first 8 bytes of the buffer are the Serial
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static LibID4Header GetHeader(byte[] buffer)
        {
            try
            {

                // At least 9 bytes are needed. The first 8 become the UTF-8 serial and the rest is
                // the header-plus-body payload, so a complete header needs 16 bytes or more. Any
                // exception is swallowed and null is returned.
                if (buffer != null && buffer.Length > 8)
                {
                    byte[] header = new byte[8];
                    Array.Copy(buffer, header, 8);
                    byte[] payload = new byte[0];
                    Array.Resize(ref payload, buffer.Length - 8);
                    Array.Copy(buffer, 8, payload, 0, buffer.Length - 8);
                    return LibID4Header.GetHeader(Encoding.UTF8.GetString(header), payload);
                }
            }
            catch
            {

            }


            return null;
        }



        /// <summary>
        /// Public entry to the private parsing constructor. Check HasErrors on the result, because
        /// parsing failures do not throw.
        /// </summary>
        public static LibID4Header GetHeader(string serial, byte[] payload)
        {
            return new LibID4Header(serial, payload);
        }

        /// <summary>
        /// Builds a runtime header without parsing. The single structure is stored as given under
        /// libRunIDX.Idx with no CRC check, and MessageLenght 1 marks one structure.
        /// </summary>
        public static LibID4Header GetRunHeaderIdx(string serial, LibRunIDX libRunIDX)
        {
            LibID4Header iD4Header = new LibID4Header(serial);
            // The runtime object is the one that _SetRunStructures parses.
            iD4Header.ObjectId = (byte)EnumMqttDefaultTopics.OBJ_RUNTIME;
            iD4Header.Message = libRunIDX.Payload;
            iD4Header.MessageLenght = 1;
            iD4Header.CurrentRunStructures = new Dictionary<byte, byte[]>();
            iD4Header.CurrentRunStructures.Add(libRunIDX.Idx, libRunIDX.Payload);
            return iD4Header;
        }

        /// <summary>
        /// Stores the serialized frame in Payload, then parses vs into CurrentRunStructures.
        /// Because MessageLenght is 1, only the first record of vs is read.
        /// </summary>
        public static LibID4Header GetRunHeader(string serial, byte[] vs)
        {
            LibID4Header iD4Header = new LibID4Header(serial);
            iD4Header.ObjectId = (byte)EnumMqttDefaultTopics.OBJ_RUNTIME;
            iD4Header.Message = vs;
            iD4Header.MessageLenght = 1;
            iD4Header.Payload = iD4Header.GetPayload();
            iD4Header._SetRunStructures();
            return iD4Header;

        }

        /// <summary>
        /// XModem
        /// </summary>
        /// <param name="serial"></param>
        /// <param name="vs"></param>
        /// <returns></returns>
        public static LibID4Header CreateXModemHeader(string serial, byte[] vs,bool IsConnection= false)
        {
            // A null vs returns null.
            if (vs != null)
            {
                LibID4Header iD4Header = new LibID4Header(serial);
                iD4Header.ObjectId = 0;
                    iD4Header.Message = vs;
                iD4Header.MessageLenght = (byte)vs.Length;
                    // Payload is serialized while PayloadType still holds the default Read, so its
                    // byte 3 does not carry the XModem type set below. Later GetPayload calls do
                    // carry it.
                    iD4Header.Payload = iD4Header.GetPayload();
                    if (!IsConnection)
                    {
                        iD4Header.PayloadType = EnumPayloadType.XModemTransmission;
                    }
                    else
                    {
                        iD4Header.PayloadType = EnumPayloadType.XModemConnection;   
                    }
                
                return iD4Header;
            }
            return null;
        }


    }
}
