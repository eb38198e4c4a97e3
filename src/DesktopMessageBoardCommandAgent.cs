/*
 * Sends a configured text message to a named desktop message board when activated. It uses a
 * message board provider that is created on first use and then kept. MessagingProtocol chooses
 * between posting and sending.
 */
using Sage.AOF;
using Sage.Diagnostics;
using Sage.Messaging;

namespace Sage.Business.Shared
{
	/// <summary>
	/// Summary description for DesktopMessageBoardCommandAgent.
	/// </summary>
	public class DesktopMessageBoardCommandAgent : Agent
	{
		#region Fields
		public enum MessagingProtocols{POST_MESSAGE, SEND_MESSAGE };
		public const string EVENT_CHANNEL = "EVENT";

		private MessageBoardProvider _provider = null;
		private string _messageBoardName;
		private string _message;
		/// <summary>
		/// Defaults to POST_MESSAGE, the enum's first member, when never set.
		/// </summary>
		private MessagingProtocols _messagingProtocol;
		#endregion Fields

		#region Constructor
		public DesktopMessageBoardCommandAgent() : base()
		{
		}
		#endregion Constructor

		#region Event Handlers
		protected override void  OnActivate()
		{
			ArgumentValidator.ValidateNonEmptyString(MessageBoardName, "MessageBoardName", this.GetType().ToString());
			ArgumentValidator.ValidateNonEmptyString(Message, "Message", this.GetType().ToString());

			IMessageBoard msgBoard = MessageBoardProvider.GetMessageBoard(MessageBoardName);
			
			// When the provider returns no board, activation does nothing.
			if (msgBoard != null)
			{
				// Any value other than POST_MESSAGE takes the send path; the remaining arguments
				// of both calls are passed as null.
				if (this.MessagingProtocol == MessagingProtocols.POST_MESSAGE)
				{
					msgBoard.PostMessage(Message, null, null);
				}
				else
				{
					msgBoard.SendMessage(Message, null);
				}
			}
		}
		#endregion Event Handlers

		#region Public Properties
		private MessageBoardProvider MessageBoardProvider
		{
			get
			{
				if (_provider == null)
				{
					_provider = new MessageBoardProvider();
				}

				return _provider;
			}
		}

		public string MessageBoardName
		{
			get
			{
				return _messageBoardName;
			}

			set
			{
				_messageBoardName = value;
			}
		}

		public string Message
		{
			get
			{
				return _message;
			}

			set
			{
				_message = value;
			}
		}

		public MessagingProtocols MessagingProtocol
		{
			get
			{
				return _messagingProtocol;
			}

			set
			{
				_messagingProtocol = value;
			}
		}
		#endregion Public Properties
	}
}
