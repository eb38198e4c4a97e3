/*
 * Checks that DesktopMessageBoardCommandAgent delivers its message on the board named by
 * MessageBoardName, once by post and once by send, and that a message sent on another board does
 * not reach that board's listener.
 */
using System.Collections.Generic;
using Sage.AOF;
using Sage.Messaging;
using Xunit;

namespace Sage.Business.Shared.Tests
{
    /// <summary>
    /// The only tests that listen on the board "Desktop".
    /// </summary>
    public class DesktopMessageBoardCommandAgentTests
    {
        [Fact]
        public void PostsAndSendsOnNamedBoard()
        {
            List<string> received = new List<string>();
            // Boards from MessageBoardProvider are shared process-wide by name, so the agent's own
            // lookup of "Desktop" reaches this listener; returning null adds no answer.
            new MessageBoardProvider().GetMessageBoard("Desktop").Subscribe("Refresh", (message, data) => { received.Add(message); return null; });
            DesktopMessageBoardCommandAgent agent = new DesktopMessageBoardCommandAgent();
            agent.MessageBoardName = "Desktop";
            agent.Message = "Refresh";

            agent.MessagingProtocol = DesktopMessageBoardCommandAgent.MessagingProtocols.POST_MESSAGE;
            agent.Activate(new WorkingSet());
            agent.MessagingProtocol = DesktopMessageBoardCommandAgent.MessagingProtocols.SEND_MESSAGE;
            agent.Activate(new WorkingSet());
            // The same message on another board must not reach the listener, so exactly two
            // entries are expected.
            new MessageBoardProvider().GetMessageBoard("Other").SendMessage("Refresh", null);

            Assert.Equal(new[] { "Refresh", "Refresh" }, received);
        }
    }
}
