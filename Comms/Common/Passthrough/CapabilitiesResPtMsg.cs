/*
 * Carries an encoder's capability report: snapshot and signal-strength support flags, a PTZ value,
 * profile names with a selected index, inputs with a selected id, a PTZ translation protocol with
 * address and mode, and auxiliary entries. The reader constructor decodes the payload after the
 * base header in a fixed order, and WriteBytes emits the same order after BaseGetAsBytes, so the
 * two must change together. The public constructors each add one argument and forward defaults
 * down to the full constructor. That constructor clamps counts to a byte and replaces null arrays
 * with empty ones. Strings are ASCII with a one-byte length prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class CapabilitiesResPtMsgV1 : PassthroughMsg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {
        /// <summary>
        /// Decodes the payload in wire order; the base constructor has already consumed the
        /// passthrough header. A flag is true for any nonzero byte, and the two trailing sections
        /// are read only when bytes remain, so a shorter payload without them still decodes.
        /// </summary>
        internal CapabilitiesResPtMsgV1(BinaryReader reader)
          : base(reader)
        {
            Snapshot = reader.ReadByte() > 0;
            SignalStrength = reader.ReadByte() > 0;

            // PTZ travels as a big-endian 32-bit integer, so it is converted from network order;
            // WriteBytes applies the reverse conversion.
            PTZ = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            // The count byte drives the loop below, so after decoding ProfileNames has exactly
            // ProfileCount entries; a count of 2 reads two length-prefixed names.
            ProfileCount = reader.ReadByte();
            SelectedProfileIndex = reader.ReadByte();
            List<string> profileNames = new List<string>();
            for (var index = 0; index < ProfileCount; ++index)
            {
                // Each profile name is a length byte followed by that many ASCII bytes.
                var count = reader.ReadByte();
                profileNames.Add(Encoding.ASCII.GetString(reader.ReadBytes(count)));
            }
            ProfileNames = profileNames.ToArray();

            InputCount = reader.ReadByte();
            SelectedInputId = reader.ReadByte();
            List<Input> inputs = new List<Input>();
            for (var index = 0; index < InputCount; ++index)
            {
                // Each input entry is an id byte, a length byte and then the ASCII name.
                var id = reader.ReadByte();
                var count = reader.ReadByte();
                var name = Encoding.ASCII.GetString(reader.ReadBytes(count));
                inputs.Add(new Input(id, name));
            }
            Inputs = inputs.ToArray();

            // First optional section, present only if unread bytes remain. When it is absent,
            // nothing assigns PtzTranslation, its address or its mode, so they keep their property
            // defaults.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var count = reader.ReadByte();
                // A zero-length name decodes to an empty string, which matches no case in
                // GetPtzTranslation and so yields None.
                this.PtzTranslation = GetPtzTranslation(Encoding.ASCII.GetString(reader.ReadBytes(count)));
                PtzTranslationAddress = reader.ReadByte();
                PtzTranslationMode = reader.ReadByte();
            }

            // Second optional section. If it is absent, Auxiliaries becomes an empty array and
            // AuxiliaryCount keeps its default of 0.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                List<Auxiliary> auxiliaries = new List<Auxiliary>();
                AuxiliaryCount = reader.ReadByte();
                for (var index = 0; index < AuxiliaryCount; ++index)
                {
                    // Each auxiliary entry is a number byte, a length byte and the ASCII text.
                    var number = reader.ReadByte();
                    var count = reader.ReadByte();
                    var text = Encoding.ASCII.GetString(reader.ReadBytes(count));
                    auxiliaries.Add(new Auxiliary(number, text));
                }
                Auxiliaries = auxiliaries.ToArray();
            }
            else
            {
                // Keeps Auxiliaries non-null even for payloads that end before this section.
                Auxiliaries = new Auxiliary[0];
            }
        }

        /// <summary>
        /// Shortest overload: no profiles and selected profile index 0. Each overload below adds
        /// one argument and forwards defaults for the rest, ending at the full constructor.
        /// </summary>
        public CapabilitiesResPtMsgV1(bool snapshot, bool signalStrength, int ptz)
          : this(snapshot, signalStrength, ptz, null, 0)
        {
        }

        public CapabilitiesResPtMsgV1(
          bool snapshot,
          bool signalStrength,
          int ptz,
          string[] profileNames,
          byte selectedProfileIndex)
          : this(snapshot, signalStrength, ptz, profileNames, selectedProfileIndex, null, 0)
        {
        }

        public CapabilitiesResPtMsgV1(
          bool snapshot,
          bool signalStrength,
          int ptz,
          string[] profileNames,
          byte selectedProfileIndex,
          CapabilitiesResPtMsgV1.Input[] inputs,
          byte selectedInputId)
          : this(snapshot, signalStrength, ptz, profileNames, selectedProfileIndex, inputs, selectedInputId, null)
        {
        }

        /// <summary>
        /// Supplies PtzTranslation.None with address 1 and mode 2. These are the same defaults the
        /// overloads below use when address and mode are omitted.
        /// </summary>
        public CapabilitiesResPtMsgV1(
          bool snapshot,
          bool signalStrength,
          int ptz,
          string[] profileNames,
          byte selectedProfileIndex,
          CapabilitiesResPtMsgV1.Input[] inputs,
          byte selectedInputId,
          CapabilitiesResPtMsgV1.Auxiliary[] auxiliaries)
          : this(snapshot, signalStrength, ptz, profileNames, selectedProfileIndex, inputs, selectedInputId, PtzTranslation.None, 1, 2, auxiliaries)
        {
        }

        /// <summary>
        /// Omitting the address here gives address 1, and through the next overload, mode 2.
        /// </summary>
        public CapabilitiesResPtMsgV1(
          bool snapshot,
          bool signalStrength,
          int ptz,
          string[] profileNames,
          byte selectedProfileIndex,
          CapabilitiesResPtMsgV1.Input[] inputs,
          byte selectedInputId,
          PtzTranslation ptzTranslation)
          : this(snapshot, signalStrength, ptz, profileNames, selectedProfileIndex, inputs, selectedInputId, ptzTranslation, 1)
        {
        }

        public CapabilitiesResPtMsgV1(
          bool snapshot,
          bool signalStrength,
          int ptz,
          string[] profileNames,
          byte selectedProfileIndex,
          CapabilitiesResPtMsgV1.Input[] inputs,
          byte selectedInputId,
          PtzTranslation ptzTranslation,
          byte ptzTranslationAddress)
          : this(snapshot, signalStrength, ptz, profileNames, selectedProfileIndex, inputs, selectedInputId, ptzTranslation, ptzTranslationAddress, 2)
        {
        }

        /// <summary>
        /// Forwards null auxiliaries, which the full constructor turns into an empty array and a
        /// count of 0.
        /// </summary>
        public CapabilitiesResPtMsgV1(
          bool snapshot,
          bool signalStrength,
          int ptz,
          string[] profileNames,
          byte selectedProfileIndex,
          CapabilitiesResPtMsgV1.Input[] inputs,
          byte selectedInputId,
          PtzTranslation ptzTranslation,
          byte ptzTranslationAddress,
          byte ptzTranslationMode)
          : this(snapshot, signalStrength, ptz, profileNames, selectedProfileIndex, inputs, selectedInputId, ptzTranslation, ptzTranslationAddress, ptzTranslationMode, null)
        {
        }

        /// <summary>
        /// Full constructor; every public overload ends here.
        /// </summary>
        public CapabilitiesResPtMsgV1(
          bool snapshot,
          bool signalStrength,
          int ptz,
          string[] profileNames,
          byte selectedProfileIndex,
          CapabilitiesResPtMsgV1.Input[] inputs,
          byte selectedInputId,
          PtzTranslation ptzTranslation,
          byte ptzTranslationAddress,
          byte ptzTranslationMode,
          CapabilitiesResPtMsgV1.Auxiliary[] auxiliaries)
          : base(PassthroughType.Capabilities, PTMsgVersion.One)
        {
            Snapshot = snapshot;
            SignalStrength = signalStrength;
            PTZ = ptz;
            // Counts are clamped to a byte because WriteBytes sends each one as a single byte. For
            // example, 300 profile names give ProfileCount 255. Only the first 255 names are
            // written, even though ProfileNames still holds all 300.
            ProfileCount = null == profileNames ? (byte)0 : (byte)Math.Min(byte.MaxValue, (long)profileNames.Length);
            SelectedProfileIndex = selectedProfileIndex;
            // Null becomes an empty array; otherwise the caller's array itself is stored, not a
            // copy.
            ProfileNames = null == profileNames ? new string[0] : profileNames;
            InputCount = null != inputs ? (byte)Math.Min(byte.MaxValue, (long)inputs.Length) : (byte)0;
            SelectedInputId = selectedInputId;
            Inputs = null == inputs ? new CapabilitiesResPtMsgV1.Input[0] : inputs;
            this.PtzTranslation = ptzTranslation;
            PtzTranslationAddress = ptzTranslationAddress;
            PtzTranslationMode = ptzTranslationMode;
            AuxiliaryCount = null != auxiliaries ? (byte)Math.Min(byte.MaxValue, (long)auxiliaries.Length) : (byte)0;
            Auxiliaries = null == auxiliaries ? new CapabilitiesResPtMsgV1.Auxiliary[0] : auxiliaries;
        }

        public bool Snapshot { get; private set; }

        public bool SignalStrength { get; private set; }

        public int PTZ { get; private set; }

        public byte ProfileCount { get; private set; }

        public byte SelectedProfileIndex { get; private set; }

        public string[] ProfileNames { get; private set; }

        public byte InputCount { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter. SelectedInputId can therefore
        /// change after construction, and WriteBytes sends the current value.
        /// </summary>
        public byte SelectedInputId { get; set; }

        public CapabilitiesResPtMsgV1.Input[] Inputs { get; private set; }

        public PtzTranslation PtzTranslation { get; private set; }

        public byte PtzTranslationAddress { get; private set; }

        public byte PtzTranslationMode { get; private set; }

        public byte AuxiliaryCount { get; private set; }

        public CapabilitiesResPtMsgV1.Auxiliary[] Auxiliaries { get; private set; }

        /// <summary>
        /// Writes the base header first, then the fields in the order the reader constructor
        /// expects. Both trailing sections are always written, so every message produced here
        /// carries them.
        /// </summary>
        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            writer.Write(Snapshot ? (byte)1 : (byte)0);
            writer.Write(SignalStrength ? (byte)1 : (byte)0);
            // Converted to network order to match the NetworkToHostOrder call in the reader.
            writer.Write(IPAddress.HostToNetworkOrder(PTZ));
            writer.Write(ProfileCount);
            writer.Write(SelectedProfileIndex);
            for (var index = 0; index < ProfileCount; ++index)
            {
                // Names over 255 characters are cut to their first 255 so the length fits the
                // one-byte prefix. A 300-character name is sent as length 255 followed by 255
                // bytes.
                if (ProfileNames[index].Length > byte.MaxValue)
                {
                    writer.Write(byte.MaxValue);
                    writer.Write(Encoding.ASCII.GetBytes(ProfileNames[index].Substring(0, byte.MaxValue)));
                }
                else
                {
                    writer.Write((byte)ProfileNames[index].Length);
                    writer.Write(Encoding.ASCII.GetBytes(ProfileNames[index]));
                }
            }
            writer.Write(InputCount);
            writer.Write(SelectedInputId);
            for (var index = 0; index < InputCount; ++index)
            {
                writer.Write(Inputs[index].Id);
                if (Inputs[index].Name.Length > byte.MaxValue)
                {
                    writer.Write(byte.MaxValue);
                    writer.Write(Encoding.ASCII.GetBytes(Inputs[index].Name.Substring(0, byte.MaxValue)));
                }
                else
                {
                    writer.Write((byte)Inputs[index].Name.Length);
                    writer.Write(Encoding.ASCII.GetBytes(Inputs[index].Name));
                }
            }
            // None is sent as a zero-length name, which the reader maps back to None.
            if (this.PtzTranslation == PtzTranslation.None)
            {
                writer.Write((byte)0);
            }
            else
            {
                // Other values are sent by enum name, for example PelcoD as the six bytes of
                // "PelcoD". GetPtzTranslation upper-cases that to PELCOD to recover the value, so
                // renaming an enum member changes the text on the wire.
                writer.Write((byte)this.PtzTranslation.ToString().Length);
                writer.Write(Encoding.ASCII.GetBytes(this.PtzTranslation.ToString()));
            }
            writer.Write(PtzTranslationAddress);
            writer.Write(PtzTranslationMode);

            // The count is written even when it is 0, so the reader finds the section and builds
            // an empty array.
            writer.Write(AuxiliaryCount);
            if (AuxiliaryCount > 0)
            {
                for (int i = 0; i < AuxiliaryCount; i++)
                {
                    writer.Write(this.Auxiliaries[i].Number);
                    if (Auxiliaries[i].Text.Length > byte.MaxValue)
                    {
                        writer.Write(byte.MaxValue);
                        writer.Write(Encoding.ASCII.GetBytes(Auxiliaries[i].Text.Substring(0, byte.MaxValue)));
                    }
                    else
                    {
                        writer.Write((byte)Auxiliaries[i].Text.Length);
                        writer.Write(Encoding.ASCII.GetBytes(Auxiliaries[i].Text));
                    }
                }
            }
        }

        /// <summary>
        /// Maps a translation name to the enum without regard to case. Both plain and hyphenated
        /// Pelco spellings are accepted, and any unrecognised text, including empty, falls back to
        /// None.
        /// </summary>
        private PtzTranslation GetPtzTranslation(string str)
        {
            PtzTranslation result = PtzTranslation.None;
            switch (str.ToUpperInvariant())
            {
                case "APEC":
                    result = PtzTranslation.Apec;
                    break;
                case "OVERVIEW":
                    result = PtzTranslation.Overview;
                    break;
                case "PELCOD":
                case "PELCO-D":
                    result = PtzTranslation.PelcoD;
                    break;
                case "PELCOP":
                case "PELCO-P":
                    result = PtzTranslation.PelcoP;
                    break;
                case "VISCA":
                    result = PtzTranslation.Visca;
                    break;
                case "FORWARDVISION":
                    result = PtzTranslation.ForwardVision;
                    break;
                case "CANON":
                    result = PtzTranslation.Canon;
                    break;
                case "SONIC":
                    result = PtzTranslation.Sonic;
                    break;
                case "DSTL":
                    result = PtzTranslation.Dstl;
                    break;
                case "CANONME":
                    result = PtzTranslation.CanonME;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds a one-line description for logging. List contents appear only when their count is
        /// nonzero, and only the first count entries are shown.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder("CapabilitiesResPtMsgV1");
            stringBuilder.AppendFormat(": Version({0})", Version);
            stringBuilder.AppendFormat(", Snapshot({0})", Snapshot);
            stringBuilder.AppendFormat(", SignalStrength({0})", SignalStrength);
            stringBuilder.AppendFormat(", PTZ({0})", PTZ);
            stringBuilder.AppendFormat(", Profiles({0})", ProfileCount);
            stringBuilder.AppendFormat(", ProfileIndex({0})", SelectedProfileIndex);
            if (ProfileCount > 0)
            {
                stringBuilder.Append(", [");
                for (var index = 0; index < ProfileCount; ++index)
                {
                    if (index > 0)
                    {
                        stringBuilder.Append(",");
                    }

                    stringBuilder.Append(ProfileNames[index]);
                }
                stringBuilder.Append("]");
            }
            stringBuilder.AppendFormat(", Inputs({0})", InputCount);
            stringBuilder.AppendFormat(", SelectedInputId({0})", SelectedInputId);
            if (InputCount > 0)
            {
                stringBuilder.Append(", [");
                for (var index = 0; index < InputCount; ++index)
                {
                    if (index > 0)
                    {
                        stringBuilder.Append(",");
                    }

                    stringBuilder.AppendFormat("{0}:{1}", Inputs[index].Id, Inputs[index].Name);
                }
                stringBuilder.Append("]");
            }

            stringBuilder.AppendFormat(", PtzTranslation({0})", this.PtzTranslation);
            stringBuilder.AppendFormat(", PtzTranslationAddress({0})", PtzTranslationAddress);
            stringBuilder.AppendFormat(", PtzTranslationMode({0})", PtzTranslationMode);

            stringBuilder.AppendFormat(", Auxiliaries({0})", AuxiliaryCount);
            if (AuxiliaryCount > 0)
            {
                stringBuilder.Append(", [");
                for (int i = 0; i < AuxiliaryCount; i++)
                {
                    if (i > 0)
                    {
                        stringBuilder.Append(",");
                    }

                    stringBuilder.AppendFormat("{0}:{1}", Auxiliaries[i].Number, Auxiliaries[i].Text);
                }
                stringBuilder.Append("]");
            }

            return stringBuilder.ToString();
        }

        public class Input
        {
            public Input(byte id, string name)
            {
                Id = id;
                Name = name;
            }

            public byte Id { get; private set; }

            public string Name { get; private set; }
        }

        public class Auxiliary
        {
            public Auxiliary(byte number, string text)
            {
                Number = number;
                Text = text;
            }

            public byte Number { get; private set; }

            public string Text { get; private set; }
        }
    }
}
