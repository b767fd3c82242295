/*
 * Keeps two tables that map IXFlight message types to numeric ids, one for incoming and one for
 * outgoing messages, and answers malformed or unknown incoming messages with a ProtocolError
 * reply. The constructor fills both tables, and the protocol mode decides which group of types
 * counts as incoming. The two IdFor lookups then turn a message type into its id and throw
 * ProtocolException for any type not registered in that direction.
 */
using System;
using System.Collections.Generic;
using brameRen.WebProtocol;
using static brameRen.WebProtocol.IxFlightProtocol;

namespace brameRen.WebProtocol
{
    internal class IxFlightProtocolImpl : WebProtocol
    {
        private readonly Dictionary<Type, IxFlightMessageId> _inMessages = new Dictionary<Type, IxFlightMessageId>();
        private readonly Dictionary<Type, IxFlightMessageId> _outMessages = new Dictionary<Type, IxFlightMessageId>();

        public IxFlightProtocolImpl(ProtocolMode mode)
        {
            // Mode must be assigned before the next line reads it to pick which table is filled
            // first.
            Mode = mode;

            // In Device mode this first group is incoming; in any other mode it is outgoing, so a
            // peer in the opposite mode sees the mirror image. The IoControl and ProtocolError
            // types appear in both groups, so they are valid in either direction.
            var msgs = Mode == ProtocolMode.Device ? _inMessages : _outMessages;
            AddMessage<FlightDeviationSetup>(IxFlightMessageId.FlightDeviationSetup, msgs);
            AddMessage<NavigationData>(IxFlightMessageId.NavigationData, msgs);
            AddMessage<TakenImageData>(IxFlightMessageId.TakenImageData, msgs);
            AddMessage<IoControlStatusRequest>(IxFlightMessageId.IoControlStatusRequest, msgs);
            AddMessage<IoControlStatusResponse>(IxFlightMessageId.IoControlStatusResponse, msgs);
            AddMessage<IoControlCommandRequest>(IxFlightMessageId.IoControlCommandRequest, msgs);
            AddMessage<IoControlCommandResponse>(IxFlightMessageId.IoControlCommandResponse, msgs);
            AddMessage<ProtocolError>(IxFlightMessageId.ProtocolError, msgs);
            AddMessage<GpsDateTimeSetup>(IxFlightMessageId.GpsDateTimeSetup, msgs);

            // The same choice is made in reverse, so this group goes to whichever table the first
            // group did not use.
            msgs = Mode == ProtocolMode.Device ? _outMessages : _inMessages;
            AddMessage<SavedImageData>(IxFlightMessageId.SavedImageData, msgs);
            AddMessage<IoControlStatusRequest>(IxFlightMessageId.IoControlStatusRequest, msgs);
            AddMessage<IoControlStatusResponse>(IxFlightMessageId.IoControlStatusResponse, msgs);
            AddMessage<IoControlCommandRequest>(IxFlightMessageId.IoControlCommandRequest, msgs);
            AddMessage<IoControlCommandResponse>(IxFlightMessageId.IoControlCommandResponse, msgs);
            AddMessage<ProtocolError>(IxFlightMessageId.ProtocolError, msgs);
        }

        private static void AddMessage<TMessage>(IxFlightMessageId id, IDictionary<Type, IxFlightMessageId> dict)
        {
            var type = typeof(TMessage);
            // The indexer overwrites, so registering a type twice in one table keeps the last id
            // without throwing.
            dict[type] = id;
        }

        protected override string Name => "IXFlight";

        protected override ProtocolMode Mode { get; }

        protected override int IdForInMessage<TMessage>()
        {
            var type = typeof(TMessage);
            // For example, in Device mode SavedImageData is registered only as outgoing, so asking
            // for its incoming id throws here.
            if (!_inMessages.ContainsKey(type))
            {
                throw new ProtocolException(string.Format("Unsupported input message type {0}", type));
            }

            return (int)_inMessages[type];
        }

        protected override int IdForOutMessage<TMessage>()
        {
            var type = typeof(TMessage);
            if (!_outMessages.ContainsKey(type))
            {
                throw new ProtocolException(string.Format("Unsupported output message type {0}", type));
            }

            return (int)_outMessages[type];
        }

        protected override void OnMalformedMessage()
        {
            // Both fields are -1 because nothing could be read from the malformed message.
            var reply = new ProtocolError
            {
                Code = ProtocolErrorCode.Malformed,
                MessageType = -1,
                Id = -1
            };

            ((ISendMessage)this).Send(reply);
        }

        protected override void OnUnknownMessage(int messageTypeId)
        {
            // The unrecognized type id is sent back so the peer can tell which message was
            // rejected; Id stays -1.
            var reply = new ProtocolError
            {
                Code = ProtocolErrorCode.NotImplemented,
                MessageType = messageTypeId,
                Id = -1
            };

            ((ISendMessage)this).Send(reply);
        }
    }
}
