using System;

namespace brameRen.WebProtocol
{
    public interface ISendMessage
    {
        void Send<TMessage>(TMessage message);
    }

    /// <summary>
    /// One connected peer. Handlers get the owner back as their first argument; the owner is held
    /// weakly, so a handler whose owner is gone is dropped.
    /// </summary>
    public interface IWebProtocol : ISendMessage
    {
        string Name { get; }
        void RegisterForMessage<TOwner, TMessage>(TOwner owner, Action<TOwner, TMessage> handler) where TOwner : class;
    }

    public enum ProtocolMode
    {
        Device,
        Controller
    }

    public class ProtocolException : Exception
    {
        public ProtocolException(string message) : base(message) { }
    }
}
