using System;
using System.Collections;
using System.Data;
using System.Xml;
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.Business.Shared.Example
{
    /// <summary>
    /// The host: registers SharedBusinessCommands and the data file service, then runs
    /// SharedBusinessCommands:ProcessXmlDataUpdates on an updates file and prints the nodes processed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // "--trial" may stand anywhere among the arguments; every other argument counts as a
            // file, so "--trial u.xml d.xml" and "u.xml --trial d.xml" both give files = [u.xml,
            // d.xml].
            bool trialRun = Array.IndexOf(args, "--trial") >= 0;
            string[] files = Array.FindAll(args, arg => arg != "--trial");
            if (files.Length != 2)
            {
                Console.Error.WriteLine("usage: Sage.Business.Shared.Example [--trial] UPDATES.xml DATA.xml");
                // Exit code 2 marks a usage error; 0 is returned only after the command has run.
                return 2;
            }

            // XmlDataUpdatesAgent also takes its connection from GetDefaultConnection for its
            // nested UpdateRowsFromXml and InsertRowsFromXml requests.
            EntityConnection connection = EntityService.GetDefaultConnection(null);
            // This name must match the prefix of every request string, here and in
            // XmlDataUpdatesAgent's nested calls.
            connection.Register("SharedBusinessCommands", new SharedAgentFactory());
            connection.Register("DataFile", new DataFileService(files[1]));

            XmlDocument updates = new XmlDocument();
            updates.Load(files[0]);
            Hashtable inputs = new Hashtable();
            // The key matches XmlDataUpdatesAgent's default XmlNodeName. The whole document is
            // passed, so the agent looks for UpdateRows and InsertRows under its root element.
            inputs.Add("XmlDataUpdatesNode", updates);
            // Trial mode runs a separately named command,
            // "SharedBusinessCommands:ProcessXmlDataUpdates_TrialRun".
            Hashtable outputs = new EntityService(connection).ExecuteAndReturn(
                "SharedBusinessCommands:ProcessXmlDataUpdates" + (trialRun ? "_TrialRun" : ""), inputs, new string[] { "XmlNodesProcessed" });
            // If the command gave no XmlNodesProcessed, the Hashtable indexer yields null and an
            // empty line is printed.
            Console.WriteLine(outputs["XmlNodesProcessed"]);
            return 0;
        }
    }

    /// <summary>
    /// The service DataFile. Load reads the DataSet of the data file into the working set under the
    /// DataSet's name; Save writes the DataSet named by the input parameter DataSetName, with its
    /// schema, back to the file.
    /// </summary>
    public class DataFileService : AgentFactory
    {
        private readonly string path;

        public DataFileService(string path)
        {
            this.path = path;
        }

        public override Agent[] CreateAgents(string command)
        {
            // Only Load and Save are known; any other command name throws before an agent is made.
            if (command != "Load" && command != "Save")
            {
                throw new ArgumentException(string.Format("The command {0} is unknown.", command), "command");
            }
            return new Agent[] { new DataFileAgent(this.path, command == "Save") };
        }

        private class DataFileAgent : Agent
        {
            private readonly string path;
            private readonly bool save;

            public DataFileAgent(string path, bool save)
            {
                this.path = path;
                this.save = save;
            }

            protected override void OnActivate()
            {
                if (this.save)
                {
                    // Two lookups: DataSetName holds the key, and the DataSet is stored under that
                    // key. For example, DataSetName = "Orders" reads the value named "Orders".
                    DataSet dataSet = (DataSet)this.workingSet.GetValue((string)this.workingSet.GetValue("DataSetName"));
                    // The schema is written inline so that a later Load through ReadXml gets the
                    // column types back instead of inferring them.
                    dataSet.WriteXml(this.path, XmlWriteMode.WriteSchema);
                }
                else
                {
                    DataSet dataSet = new DataSet();
                    dataSet.ReadXml(this.path);
                    // The key is whatever name ReadXml gives the DataSet, so a later Save must be
                    // given that same name through DataSetName.
                    this.workingSet.SetValue(dataSet.DataSetName, dataSet);
                }
            }
        }
    }
}
