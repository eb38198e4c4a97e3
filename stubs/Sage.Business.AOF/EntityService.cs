// Stand-in for Sage's AOF framework, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using Sage.AOF;

namespace Sage.Business.AOF
{
    /// <summary>
    /// The services that the host registered, by name.
    /// </summary>
    public class EntityConnection
    {
        private readonly ConcurrentDictionary<string, AgentFactory> services = new ConcurrentDictionary<string, AgentFactory>();

        /// <summary>
        /// Makes the factory's commands reachable as "serviceName:Command".
        /// </summary>
        public void Register(string serviceName, AgentFactory factory)
        {
            this.services[serviceName] = factory;
        }

        internal AgentFactory GetService(string serviceName)
        {
            AgentFactory factory;
            if (!this.services.TryGetValue(serviceName, out factory))
            {
                throw new ArgumentException(string.Format("The service {0} is unknown.", serviceName), "serviceName");
            }
            return factory;
        }
    }

    /// <summary>
    /// Runs "Service:Command" requests on a connection.
    /// </summary>
    public class EntityService
    {
        private static readonly EntityConnection defaultConnection = new EntityConnection();

        private readonly EntityConnection connection;

        /// <summary>
        /// A service that runs requests on the connection.
        /// </summary>
        public EntityService(EntityConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// The connection that holds the services the host registered.
        /// </summary>
        public static EntityConnection GetDefaultConnection(WorkingSet workingSet)
        {
            return defaultConnection;
        }

        /// <summary>Runs the request.</summary>
        public void Execute(string request)
        {
            this.Execute(request, null);
        }

        /// <summary>Runs the request with the inputs.</summary>
        public void Execute(string request, Hashtable inputs)
        {
            this.ExecuteAndReturn(request, inputs, new string[0]);
        }

        /// <summary>Runs the request and returns the values of those names that it gave.</summary>
        public Hashtable ExecuteAndReturn(string request, string[] returnNames)
        {
            return this.ExecuteAndReturn(request, null, returnNames);
        }

        /// <summary>
        /// Runs each agent of the command on a new working set that holds the inputs and the
        /// names wanted back as "OutputParameterNames", and returns the values of those names
        /// that the working set then holds.
        /// </summary>
        public Hashtable ExecuteAndReturn(string request, Hashtable inputs, string[] returnNames)
        {
            string[] parts = request.Split(new char[] { ':' }, 2);
            AgentFactory service = this.connection.GetService(parts[0]);

            WorkingSet workingSet = new WorkingSet();
            if (inputs != null)
            {
                workingSet.ImportValues(inputs);
            }
            StringCollection outputParameterNames = new StringCollection();
            outputParameterNames.AddRange(returnNames);
            workingSet.SetValue("OutputParameterNames", outputParameterNames);

            foreach (Agent agent in service.CreateAgents(parts.Length > 1 ? parts[1] : ""))
            {
                agent.Activate(workingSet);
            }

            Hashtable result = new Hashtable();
            foreach (string name in outputParameterNames)
            {
                if (workingSet.Contains(name))
                {
                    result[name] = workingSet.GetValue(name);
                }
            }
            return result;
        }
    }
}
