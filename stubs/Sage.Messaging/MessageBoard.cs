// Stand-in for Sage's AOF framework, written from this project's calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Sage.Messaging
{
    /// <summary>
    /// A board that delivers messages to its listeners.
    /// </summary>
    public interface IMessageBoard
    {
        /// <summary>
        /// Calls each listener of the message in turn and returns their answers as
        /// &lt;Responses&gt;&lt;Success&gt;&lt;ReturnParam Name="..." Value="..." /&gt;&lt;/Success&gt;&lt;/Responses&gt;.
        /// </summary>
        string SendMessage(string message, object data);

        /// <summary>
        /// Delivers the message as SendMessage does; the callback, when given, gets the answers.
        /// </summary>
        void PostMessage(string message, object data, Action<string> callback);

        /// <summary>
        /// Listens for the message: the handler returns its return parameters, or null for no answer.
        /// </summary>
        void Subscribe(string message, Func<string, object, IDictionary<string, string>> handler);
    }

    internal class MessageBoard : IMessageBoard
    {
        private readonly List<KeyValuePair<string, Func<string, object, IDictionary<string, string>>>> listeners =
            new List<KeyValuePair<string, Func<string, object, IDictionary<string, string>>>>();

        public string SendMessage(string message, object data)
        {
            Func<string, object, IDictionary<string, string>>[] handlers;
            lock (this.listeners)
            {
                handlers = this.listeners.Where(l => l.Key == message).Select(l => l.Value).ToArray();
            }

            XElement responses = new XElement("Responses");
            foreach (Func<string, object, IDictionary<string, string>> handler in handlers)
            {
                IDictionary<string, string> returnParams = handler(message, data);
                if (returnParams != null)
                {
                    responses.Add(new XElement("Success",
                        returnParams.Select(p => new XElement("ReturnParam", new XAttribute("Name", p.Key), new XAttribute("Value", p.Value)))));
                }
            }
            return responses.ToString(SaveOptions.DisableFormatting);
        }

        public void PostMessage(string message, object data, Action<string> callback)
        {
            string answers = this.SendMessage(message, data);
            if (callback != null)
            {
                callback(answers);
            }
        }

        public void Subscribe(string message, Func<string, object, IDictionary<string, string>> handler)
        {
            lock (this.listeners)
            {
                this.listeners.Add(new KeyValuePair<string, Func<string, object, IDictionary<string, string>>>(message, handler));
            }
        }
    }

    /// <summary>
    /// Gives the process's message boards by name.
    /// </summary>
    public class MessageBoardProvider
    {
        private static readonly ConcurrentDictionary<string, IMessageBoard> boards = new ConcurrentDictionary<string, IMessageBoard>();

        /// <summary>
        /// The board of that name, made on first use.
        /// </summary>
        public IMessageBoard GetMessageBoard(string name)
        {
            return boards.GetOrAdd(name, n => new MessageBoard());
        }
    }

    /// <summary>
    /// Names a type of message.
    /// </summary>
    public class MessageTypeDescriptor
    {
        private readonly string name;

        /// <summary>A message type of that name.</summary>
        public MessageTypeDescriptor(string name)
        {
            this.name = name;
        }

        /// <summary>The message string of this type.</summary>
        public string Xml
        {
            get { return new XElement("MessageType", new XAttribute("Name", this.name)).ToString(SaveOptions.DisableFormatting); }
        }
    }

    /// <summary>A return parameter of an answer.</summary>
    public interface IReturnParam
    {
        /// <summary>The value.</summary>
        string Value { get; }
    }

    /// <summary>The return parameters of an answer.</summary>
    public class ReturnParamCollection
    {
        private readonly Dictionary<string, IReturnParam> returnParams = new Dictionary<string, IReturnParam>();

        internal ReturnParamCollection(XElement success)
        {
            foreach (XElement returnParam in success.Elements("ReturnParam"))
            {
                this.returnParams[(string)returnParam.Attribute("Name")] = new ReturnParam((string)returnParam.Attribute("Value"));
            }
        }

        /// <summary>The parameter of that name, or null.</summary>
        public IReturnParam Find(string name)
        {
            IReturnParam returnParam;
            this.returnParams.TryGetValue(name, out returnParam);
            return returnParam;
        }

        private class ReturnParam : IReturnParam
        {
            private readonly string value;

            public ReturnParam(string value)
            {
                this.value = value;
            }

            public string Value
            {
                get { return this.value; }
            }
        }
    }

    /// <summary>A listener's answer.</summary>
    public interface ISuccessResponse
    {
        /// <summary>The answer's return parameters.</summary>
        ReturnParamCollection ReturnParams { get; }
    }

    /// <summary>
    /// The answers that SendMessage returned.
    /// </summary>
    public class MessageResponseCollection
    {
        private readonly ISuccessResponse[] successes;

        /// <summary>Reads the answers.</summary>
        public MessageResponseCollection(string answersXml)
        {
            this.successes = XElement.Parse(answersXml).Elements("Success")
                .Select(s => (ISuccessResponse)new SuccessResponse(new ReturnParamCollection(s))).ToArray();
        }

        /// <summary>How many listeners answered.</summary>
        public int SuccessCount
        {
            get { return this.successes.Length; }
        }

        /// <summary>The answers.</summary>
        public ISuccessResponse[] Successes
        {
            get { return this.successes; }
        }

        private class SuccessResponse : ISuccessResponse
        {
            private readonly ReturnParamCollection returnParams;

            public SuccessResponse(ReturnParamCollection returnParams)
            {
                this.returnParams = returnParams;
            }

            public ReturnParamCollection ReturnParams
            {
                get { return this.returnParams; }
            }
        }
    }
}
