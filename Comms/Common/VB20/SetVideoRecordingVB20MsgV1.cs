/*
 * Carries an on/off flag for the SetVideoRecording message type, in version 1 form. The flag is a
 * single byte after the base fields.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.IO;

    public class SetVideoRecordingVB20MsgV1 : VB20Msg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg
    {
        #region Private Constructor
        internal SetVideoRecordingVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // Reads true only for the byte 1, so a byte of 2 reads as off.
            On = reader.ReadByte() == 1;
        }
        #endregion Private Constructor

        #region Public Constructor
        public SetVideoRecordingVB20MsgV1(bool on)
            : this(on, 0xFFFF)
        {
        }
        public SetVideoRecordingVB20MsgV1(bool on, ushort id)
            : base(VB20Type.SetVideoRecording, 1, id)
        {
            On = on;
        }
        #endregion Public Constructor

        #region Public Methods and Properties
        public bool On { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // Writes 1 for on and 0 for off, which matches the reader's test for 1.
            writer.Write((byte)(On ? 1 : 0));
        }

        public override string ToString()
        {
            return string.Format("SetVideoRecordingVB20MsgV1: ID={0}, On={1}", ID, On);
        }
        #endregion Public Methods and Properties
    }
}
