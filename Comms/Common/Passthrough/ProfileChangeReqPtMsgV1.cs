/*
 * Passthrough profile change request whose body is the base header followed by a one-byte
 * ProfileIndex.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class ProfileChangeReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal ProfileChangeReqPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // The index is stored as read, so it ranges from 0 to 255 and is not checked against
            // anything here.
            this.ProfileIndex = reader.ReadByte();
        }

        public ProfileChangeReqPtMsgV1(byte profileIndex)
            : base(PassthroughType.ProfileChange, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            this.ProfileIndex = profileIndex;
        }

        public byte ProfileIndex { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write(ProfileIndex);
        }

        public override string ToString()
        {
            return string.Format(string.Format("ProfileChangeReqPtMsgV1: ProfileIndex={0}", this.ProfileIndex));
        }
    }
}
