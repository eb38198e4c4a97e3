// Stand-in for Sage's AOF framework, written from this project's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;

namespace Sage.AOF
{
    /// <summary>
    /// Creates agents from an XML resource of an assembly:
    /// &lt;Command Name="..."&gt;&lt;Agent Type="Namespace.Class" Property="value" /&gt;&lt;/Command&gt;.
    /// </summary>
    public class ResourceAgentFactory : AgentFactory
    {
        private readonly Assembly assembly;
        private readonly XElement commands;

        /// <summary>
        /// Reads the resource of that name embedded in the assembly.
        /// </summary>
        public ResourceAgentFactory(string resourceName, Assembly assembly)
        {
            this.assembly = assembly;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new MissingManifestResourceException(string.Format("The assembly {0} holds no resource {1}.", assembly.GetName().Name, resourceName));
                }
                this.commands = XElement.Load(stream);
            }
        }

        /// <summary>
        /// New agents of the command, with the property values the resource gives them.
        /// </summary>
        public override Agent[] CreateAgents(string command)
        {
            foreach (XElement commandElement in this.commands.Elements("Command"))
            {
                if ((string)commandElement.Attribute("Name") == command)
                {
                    List<Agent> agents = new List<Agent>();
                    foreach (XElement agentElement in commandElement.Elements("Agent"))
                    {
                        agents.Add(this.CreateAgent(agentElement));
                    }
                    return agents.ToArray();
                }
            }
            throw new ArgumentException(string.Format("The command {0} is unknown.", command), "command");
        }

        private Agent CreateAgent(XElement agentElement)
        {
            Type type = this.assembly.GetType((string)agentElement.Attribute("Type"), true);
            Agent agent = (Agent)Activator.CreateInstance(type);
            foreach (XAttribute attribute in agentElement.Attributes())
            {
                if (attribute.Name != "Type")
                {
                    PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
                    if (property == null)
                    {
                        throw new ArgumentException(string.Format("The agent {0} has no property {1}.", type.FullName, attribute.Name));
                    }
                    property.SetValue(agent, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            return agent;
        }
    }
}
