/*
 * Lets a test register a named service whose commands are delegates. Register adds a new instance
 * to the default connection under the given name, On maps a command name to an action and returns
 * the instance so that calls can be chained, and CreateAgents answers every command with a single
 * agent that runs the mapped action on that agent's working set.
 */
using System;
using System.Collections.Generic;
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.Business.Shared.Tests
{
    /// <summary>
    /// A test's own service: each command runs one action on the command's working set.
    /// </summary>
    internal class TestService : AgentFactory
    {
        private readonly Dictionary<string, Action<WorkingSet>> commands = new Dictionary<string, Action<WorkingSet>>();

        public static TestService Register(string name)
        {
            TestService service = new TestService();
            EntityService.GetDefaultConnection(null).Register(name, service);
            return service;
        }

        public TestService On(string command, Action<WorkingSet> action)
        {
            // A repeated command name replaces the earlier action.
            this.commands[command] = action;
            return this;
        }

        public override Agent[] CreateAgents(string command)
        {
            // A command that was never mapped throws KeyNotFoundException from the dictionary
            // indexer.
            return new Agent[] { new ActionAgent(this.commands[command]) };
        }

        private class ActionAgent : Agent
        {
            private readonly Action<WorkingSet> action;

            public ActionAgent(Action<WorkingSet> action)
            {
                this.action = action;
            }

            protected override void OnActivate()
            {
                // The action gets the agent's own working set, so values it sets are what the
                // caller's return parameters read.
                this.action(this.workingSet);
            }
        }
    }
}
