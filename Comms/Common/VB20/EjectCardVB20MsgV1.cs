/*
 * Asks for the card to be ejected, in version 1 form. There is no body beyond the base fields, so
 * the EjectCard type and version 1 are the whole message. The reader constructor and WriteBytes
 * handle only those fields.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.IO;

    public class EjectCardVB20MsgV1 : VB20Msg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg
    {
        #region Private Constructor
        internal EjectCardVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
        }
        #endregion Private Constructor

        #region Public Constructor
        /// <summary>
        /// Defaults the ID to 0xFFFF.
        /// </summary>
        public EjectCardVB20MsgV1()
            : this(0xFFFF)
        {
        }
        public EjectCardVB20MsgV1(ushort id)
            : base(VB20Type.EjectCard, 1, id)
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
            return string.Format("EjectCardVB20MsgV1: ID={0}", ID);
        }
        #endregion Public Methods and Properties
    }
}
