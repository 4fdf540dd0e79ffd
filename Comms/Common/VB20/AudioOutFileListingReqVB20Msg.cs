/*
 * A request for the audio-out file listing that carries no payload beyond the base fields: the
 * reading constructor reads nothing further and WriteBytes writes only the base part. With no
 * argument, the message ID is ushort.MaxValue.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class AudioOutFileListingReqVB20MsgV1 :
        VB20Msg,
        IClientToServerMsg,
        IServerToEncoderMsg
    {
        internal AudioOutFileListingReqVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
        }

        public AudioOutFileListingReqVB20MsgV1()
            : this(ushort.MaxValue)
        {
        }

        public AudioOutFileListingReqVB20MsgV1(ushort messageId)
            : base(VB20Type.AudioOutFileListing, 1, messageId)
        {
        }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
        }

        public override string ToString()
        {
            return string.Format(
                "AudioOutFileListingReqVB20MsgV1: ID={0}",
                ID
                );
        }
    }
}
