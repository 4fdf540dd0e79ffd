/*
 * Describes the socket tunnel services offered for a stream. Each service is an id, a type byte
 * and an ASCII description; SocketTunnelService uses a byte id and SocketTunnelService2 a 32-bit
 * id. V1 writes a length-prefixed stream name, a one-byte service count and one entry per service.
 * V2 keeps the one-byte name prefix but widens the count and the service id to 32-bit integers.
 * Each reader constructor parses exactly the layout its WriteBytes emits.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    /// <summary>
    /// Mutable V1 service entry; it starts with type 1, id 0 and an empty description.
    /// </summary>
    public class SocketTunnelService
    {
        byte _serviceType = 1;
        byte _serviceID = 0;

        string _serviceDescription = "";

        public byte ServiceID
        {
            get
            {
                return _serviceID;
            }
            set
            {
                _serviceID = value;
            }
        }

        public byte ServiceType
        {
            get
            {
                return _serviceType;
            }
            set
            {
                _serviceType = value;
            }
        }

        public string ServiceDescription
        {
            get
            {
                return _serviceDescription;
            }
            set
            {
                _serviceDescription = value;
            }
        }
    }

    public class SocketTunnelServicesPtMsgV1 : PassthroughMsg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {

        /// <summary>
        /// Services returns this live list, so callers can add or remove entries before WriteBytes
        /// runs.
        /// </summary>
        List<SocketTunnelService> _services = new List<SocketTunnelService>();
        string _streamName = "";

        public string StreamName
        {
            get
            {
                return _streamName;
            }
        }

        public List<SocketTunnelService> Services
        {
            get
            {
                return _services;
            }
        }

        internal SocketTunnelServicesPtMsgV1(BinaryReader reader)
          : base(reader)
        {
            // Stream name is one length byte and then ASCII bytes, with 0 meaning empty.
            var streamNameLength = reader.ReadByte();
            _streamName = streamNameLength > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength)) : string.Empty;


            // The one-byte count limits V1 to 255 services on the wire.
            var serviceCount = reader.ReadByte();
            for (int i = 0; i < serviceCount; i++)
            {
                SocketTunnelService service = new SocketTunnelService();
                service.ServiceID = reader.ReadByte();
                service.ServiceType = reader.ReadByte();

                // The description uses the same one-byte length prefix, and 0 gives an empty
                // string.
                var strLength = reader.ReadByte();
                service.ServiceDescription = strLength > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(strLength)) : string.Empty;

                _services.Add(service);
            }
            
        }

        /// <summary>
        /// Copies the caller's entries into this message's own list, so later changes to the
        /// caller's list do not affect it. The entry objects themselves are shared.
        /// </summary>
        public SocketTunnelServicesPtMsgV1(List<SocketTunnelService> services, string streamName)
          : base(PassthroughType.SocketTunnelServices, PTMsgVersion.One)
        {
            _streamName = streamName;
            _services.Clear();
            _services.AddRange(services);
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            // Null and empty names both go out as length 0 and come back as an empty string.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write((byte)0);
            }
            else
            {
                writer.Write((byte)(StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(StreamName));
            }

            // Count is written as a single byte to match the ReadByte in the reader.
            writer.Write((byte)_services.Count);
            for (int i = 0; i < _services.Count; i++)
            {
                var service = _services[i];

                writer.Write(service.ServiceID);
                writer.Write(service.ServiceType);
                if (string.IsNullOrEmpty(service.ServiceDescription))
                {
                    writer.Write((byte)0);
                }
                else
                {
                    writer.Write((byte)(service.ServiceDescription.Length));
                    writer.Write(System.Text.Encoding.ASCII.GetBytes(service.ServiceDescription));
                }
            }
        }
    }

    /// <summary>
    /// V2 service entry, the same as SocketTunnelService except for a 32-bit service id.
    /// </summary>
    public class SocketTunnelService2
    {
        byte _serviceType = 1;
        int _serviceID = 0;
        string _serviceDescription = "";

        public int ServiceID
        {
            get
            {
                return _serviceID;
            }
            set
            {
                _serviceID = value;
            }
        }

        public byte ServiceType
        {
            get
            {
                return _serviceType;
            }
            set
            {
                _serviceType = value;
            }
        }

        public string ServiceDescription
        {
            get
            {
                return _serviceDescription;
            }
            set
            {
                _serviceDescription = value;
            }
        }
    }

    public class SocketTunnelServicesPtMsgV2 : PassthroughMsg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {
        List<SocketTunnelService2> _services = new List<SocketTunnelService2>();
        string _streamName = "";

        public string StreamName
        {
            get
            {
                return _streamName;
            }
        }

        public List<SocketTunnelService2> Services
        {
            get
            {
                return _services;
            }
        }

        internal SocketTunnelServicesPtMsgV2(BinaryReader reader)
          : base(reader)
        {
            var streamNameLength = reader.ReadByte();
            _streamName = streamNameLength > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength)) : string.Empty;


            // Unlike the big-endian integers in other passthrough messages, the count and the
            // service ids are read in BinaryReader's little-endian order. This matches the plain
            // writer.Write calls in WriteBytes.
            var serviceCount = reader.ReadInt32();
            for (int i = 0; i < serviceCount; i++)
            {
                SocketTunnelService2 service = new SocketTunnelService2();
                service.ServiceID = reader.ReadInt32();
                service.ServiceType = reader.ReadByte();

                var strLength = reader.ReadByte();
                service.ServiceDescription = strLength > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(strLength)) : string.Empty;

                _services.Add(service);
            }

        }

        public SocketTunnelServicesPtMsgV2(List<SocketTunnelService2> services, string streamName)
          : base(PassthroughType.SocketTunnelServices, PTMsgVersion.Two)
        {
            _streamName = streamName;
            _services.Clear();
            _services.AddRange(services);
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write((byte)0);
            }
            else
            {
                writer.Write((byte)(StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(StreamName));

            }

            // The list count goes out as a 4-byte little-endian int, so 3 services gives 03 00 00
            // 00.
            writer.Write((_services.Count));
            for (int i = 0; i < _services.Count; i++)
            {
                var service = _services[i];

                // ServiceID is an int, so this writes 4 bytes, matching ReadInt32 in the reader.
                writer.Write((service.ServiceID));
                writer.Write(service.ServiceType);
                if (string.IsNullOrEmpty(service.ServiceDescription))
                {
                    writer.Write((byte)0);
                }
                else
                {
                    writer.Write((byte)(service.ServiceDescription.Length));
                    writer.Write(System.Text.Encoding.ASCII.GetBytes(service.ServiceDescription));
                }
            }
        }
    }
}
