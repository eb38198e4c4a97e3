// Stand-in for Sage's AOF framework, written from this project's calls.
// Sage's licensing can't be had here, so the licence check refuses every key.
using System.ComponentModel;

namespace Sage.AOF
{
    /// <summary>
    /// A licensed service: its commands are reached only through its licence check.
    /// </summary>
    public abstract class ServiceBase : AgentFactory
    {
        /// <summary>The factory that creates the service's agents.</summary>
        protected AgentFactory Factory { get; set; }

        /// <summary>Sets Factory.</summary>
        protected abstract void InitializeFactory();

        /// <summary>The licence key for running the service.</summary>
        protected abstract string RuntimeLicense { get; }

        /// <summary>The licence key for developing with the service.</summary>
        protected abstract string DeveloperLicense { get; }

        /// <summary>
        /// Checks the licence, then gives the agents of the command from Factory.
        /// </summary>
        public override Agent[] CreateAgents(string command)
        {
            this.ValidateLicense(this.RuntimeLicense);
            if (this.Factory == null)
            {
                this.InitializeFactory();
            }
            return this.Factory.CreateAgents(command);
        }

        private void ValidateLicense(string key)
        {
            throw new LicenseException(this.GetType(), this, string.Format("The licence key of {0} is refused.", this.GetType().FullName));
        }
    }
}
