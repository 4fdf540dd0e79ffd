/*
 * Asks for the current date and time, in version 1 form. The message has no body of its own. Both
 * the reader constructor and WriteBytes handle only the base fields, so the GetDateTime type and
 * version 1 alone identify the request.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.IO;
    
    public class DateTimeReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
    {
        #region Private Constructor
        internal DateTimeReqVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
        }
        #endregion Private Constructor

        #region Public Constructor
        /// <summary>
        /// With no ID given, the message uses 0xFFFF.
        /// </summary>
        public DateTimeReqVB20MsgV1()
            :this(0xFFFF)
        {
        }
        public DateTimeReqVB20MsgV1(ushort messageId)
            : base(VB20Type.GetDateTime, 1, messageId)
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
            return string.Format("DateTimeReqVB20MsgV1: ID={0}", ID);
        }
        #endregion Public Methods and Properties
    }
}
