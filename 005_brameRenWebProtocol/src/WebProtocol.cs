using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace brameRen.WebProtocol
{
    /// <summary>
    /// Wire format: one frame per line (UTF-8, ended by '\n'), each a JSON object
    /// {"MessageType":int,"Id":int,"Data":{...}} where MessageType is the protocol's message-type id,
    /// Id the sender's running message number and Data the message class serialized by Newtonsoft.Json.
    /// A frame without an integer MessageType and Id, or whose Data does not fit the type, is malformed.
    /// </summary>
    public abstract class WebProtocol : IWebProtocol
    {
        private readonly Dictionary<int, Tuple<Type, List<Func<object, bool>>>> _handlers = new Dictionary<int, Tuple<Type, List<Func<object, bool>>>>();
        private readonly object _sendLock = new object();
        private Action<string> _write;
        private int _lastId;

        protected abstract string Name { get; }
        protected abstract ProtocolMode Mode { get; }
        protected abstract int IdForInMessage<TMessage>();
        protected abstract int IdForOutMessage<TMessage>();
        protected abstract void OnMalformedMessage();
        protected abstract void OnUnknownMessage(int messageTypeId);

        string IWebProtocol.Name => Name;

        public void RegisterForMessage<TOwner, TMessage>(TOwner owner, Action<TOwner, TMessage> handler) where TOwner : class
        {
            var typeId = IdForInMessage<TMessage>();
            var weakOwner = new WeakReference<TOwner>(owner);
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(typeId, out var entry))
                    _handlers[typeId] = entry = Tuple.Create(typeof(TMessage), new List<Func<object, bool>>());
                entry.Item2.Add(message =>
                {
                    if (!weakOwner.TryGetTarget(out var target))
                        return false;
                    handler(target, (TMessage)message);
                    return true;
                });
            }
        }

        void ISendMessage.Send<TMessage>(TMessage message)
        {
            var typeId = IdForOutMessage<TMessage>();
            lock (_sendLock)
                (_write ?? throw new InvalidOperationException("The protocol is not connected."))(
                    JsonConvert.SerializeObject(new { MessageType = typeId, Id = ++_lastId, Data = message }));
        }

        /// <summary>Connects the protocol to the writer of one peer's outgoing frames.</summary>
        internal void Bind(Action<string> write) => _write = write;

        /// <summary>Handles one incoming frame (one line without its '\n').</summary>
        internal void Receive(string frame)
        {
            JObject o = null;
            try { o = JObject.Parse(frame); }
            catch (JsonException) { }
            if (o?["MessageType"]?.Type != JTokenType.Integer || o["Id"]?.Type != JTokenType.Integer)
            {
                OnMalformedMessage();
                return;
            }

            var typeId = (int)o["MessageType"];
            Tuple<Type, List<Func<object, bool>>> entry;
            Func<object, bool>[] handlers;
            lock (_handlers)
            {
                _handlers.TryGetValue(typeId, out entry);
                handlers = entry?.Item2.ToArray();
            }
            if (handlers == null || handlers.Length == 0)
            {
                OnUnknownMessage(typeId);
                return;
            }

            object message;
            try { message = (o["Data"] as JObject ?? throw new JsonSerializationException("No Data object.")).ToObject(entry.Item1); }
            catch (JsonException)
            {
                OnMalformedMessage();
                return;
            }

            var alive = 0;
            foreach (var handler in handlers)
            {
                if (handler(message))
                    alive++;
                else
                    lock (_handlers)
                        entry.Item2.Remove(handler);
            }
            if (alive == 0)
                OnUnknownMessage(typeId);
        }
    }
}
