// Stand-in for Sage's AOF framework, written from this project's calls.

namespace Sage.AOF
{
    /// <summary>
    /// A unit of work that runs when it is activated on a working set.
    /// </summary>
    public abstract class Agent
    {
        /// <summary>The working set of the current activation.</summary>
        protected WorkingSet workingSet;

        /// <summary>
        /// Keeps the working set and runs the agent on it.
        /// </summary>
        public void Activate(WorkingSet workingSet)
        {
            this.workingSet = workingSet;
            this.OnActivate();
        }

        /// <summary>
        /// The agent's work.
        /// </summary>
        protected abstract void OnActivate();
    }
}
