// Stand-in for Sage's AOF framework, written from this project's calls.

namespace Sage.AOF
{
    /// <summary>
    /// Gives the agents that carry out a command.
    /// </summary>
    public abstract class AgentFactory
    {
        /// <summary>
        /// New agents of the command, in the order they run.
        /// </summary>
        public abstract Agent[] CreateAgents(string command);
    }
}
