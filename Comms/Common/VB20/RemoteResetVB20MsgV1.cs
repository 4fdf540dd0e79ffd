/*
 * Requests a remote reset, in version 1 form, with no body beyond the base fields. It implements
 * all four direction interfaces, so the same class marks client, server and encoder traffic in
 * either direction.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.IO;

    public class RemoteResetVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, IServerToClientMsg, IEncoderToServerMsg
    {
        #region Private Constructor
        internal RemoteResetVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
        }
        #endregion Private Constructor

        #region Public Constructor
        /// <summary>
        /// With no ID given, 0xFFFF is used.
        /// </summary>
        public RemoteResetVB20MsgV1()
            : this(0xFFFF)
        {
        }
        public RemoteResetVB20MsgV1(ushort id)
            : base(VB20Type.RemoteReset, 1, id)
        {
        }
        #endregion Public Constructor

        #region Public Methods and Properties
        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
        }

        public override string ToString()
        {
            return string.Format("RemoteResetVB20MsgV1: ID={0}", ID);
        }
        #endregion Public Methods and Properties
    }
}
