using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml;
using System.IO;

using Sage.AOF;
using Sage.Diagnostics;
using Sage.Business.AOF;
using Sage.Data.AOF;

namespace Sage.Business.Shared
{
  /// <summary>
  /// Takes an XML node that contains UpdateRows and InsertRows nodes and processes the record inserts and updates
  /// </summary>
  [Category("Business")]
  [Description("Takes an XML node that contains UpdateRows and InsertRows nodes and processes the record inserts and updates")]
  public class XmlDataUpdatesAgent : Sage.AOF.Agent
  {
    private bool              _bTrialRun;
    /// <summary>
    /// By default, a missing node throws instead of being skipped.
    /// </summary>
    private bool              _bRequireNode = true;
    /// <summary>
    /// The default matches the input key the example host passes.
    /// </summary>
    private string            _xmlNodeName = "XmlDataUpdatesNode";
    public XmlDataUpdatesAgent()
    {
    }

    /// <summary>
    /// Processes the Xml node
    /// </summary>
    protected override void OnActivate()
    {
      // XmlNodeName is checked before any working-set lookup.
      ArgumentValidator.ValidateNonEmptyString(this.XmlNodeName, "XmlNodeName", this.GetType().Name);

      // When the value is absent and RequireXmlNode is false, nothing runs and XmlNodesProcessed
      // is not set.
      if (this.workingSet.Contains(XmlNodeName))
      {
        // Put the processed XML into a new table and store it in the WS so the calling agent can see the results
        StringWriter sw = new StringWriter();
        XmlTextWriter xmlWriter = new XmlTextWriter(sw);
        //Just going to write the new node out as the table writer prefers a root element
        xmlWriter.WriteStartElement("NodesProcessed");

        XmlNode node = (XmlNode)this.workingSet.GetValue(this.XmlNodeName);

        // Every UpdateRows node runs before any InsertRows node, whatever their order in the
        // document. WriteRaw does not escape, so each returned fragment must be well-formed XML.
        xmlWriter.WriteRaw(ProcessUpdateNodes(node));
        xmlWriter.WriteRaw(ProcessInsertNodes(node));

        xmlWriter.WriteEndElement();
        xmlWriter.Flush();
        // The text survives Close: a closed StringWriter still returns what was written to it.
        xmlWriter.Close();

        // Callers ask for this name as their return value.
        this.workingSet.SetValue("XmlNodesProcessed", sw.ToString());

        return;
      }
      else if (this.RequireXmlNode)
      {
        // The working-set name is passed as the exception's parameter name.
        throw new ArgumentNullException(this.XmlNodeName, string.Format("The working set does not contain the value {0}", XmlNodeName));
      }
    }

    /// <summary>
    /// Adds prefix_Service, prefix_Command, prefix_InputParams and prefix_ReturnParams to
    /// inputParams. For example, with prefix "P", &lt;GetCommand Service="S"
    /// Command="C"&gt;&lt;InputParam Name="Id" Value="5"/&gt;&lt;ReturnParam
    /// Name="Row"/&gt;&lt;/GetCommand&gt; gives P_Service="S", P_Command="C", Id="5",
    /// P_InputParams=["Id"] and P_ReturnParams=["Row"].
    /// </summary>
    private static void ParseCommand(XmlNode commandNode, Hashtable inputParams, string wsValuePrefix)
    {
      string serviceParamName = wsValuePrefix + "_Service";
      XmlAttribute attribute = commandNode.Attributes["Service"];

      if (attribute != null)
      {
        inputParams.Add(serviceParamName, attribute.Value);
      }
      else
      {
        throw new XmlException(string.Format("The {0} node is missing the required Service attribute.", commandNode.Name));
      }

      string commandParamName = wsValuePrefix + "_Command";
      attribute = commandNode.Attributes["Command"];

      if (attribute != null)
      {
        inputParams.Add(commandParamName, attribute.Value);
      }
      else
      {
        throw new XmlException(string.Format("The {0} node is missing the required Command attribute.", commandNode.Name));
      }

      // handle the input parameters
      XmlNodeList inputParamNodes = commandNode.SelectNodes(".//InputParam");
      StringCollection sc = new StringCollection();
      // ".//InputParam" matches descendants at any depth. Every InputParam needs a Name attribute;
      // Value is optional.
      foreach (XmlNode n in inputParamNodes)
      {
        sc.Add(n.Attributes["Name"].Value);

        // check if there is a static value to pass - these will override local WS values
        attribute = n.Attributes["Value"];
        // A static value is stored under the bare name, not the prefix. The same name given a
        // Value in both commands of one node makes Hashtable.Add throw.
        if (attribute != null && attribute.Value.Length > 0)
        {
          inputParams.Add(n.Attributes["Name"].Value, attribute.Value);
        }
      } // end foreach

      // add the list of input parameters the agent needs to check in the WS for
      if (sc.Count > 0)
      {
        string[] s = new string[sc.Count];
        sc.CopyTo(s, 0);
        // Lists are added only when non-empty, so an absent key means the command has no such
        // parameters.
        inputParams.Add(wsValuePrefix + "_InputParams", s);
      }

      // handle the return parameters
      XmlNodeList returnParamNodes = commandNode.SelectNodes(".//ReturnParam");
      StringCollection scReturnParams = new StringCollection();
      foreach (XmlNode returnNode in returnParamNodes)
      {
        // Every ReturnParam needs a Name attribute.
        scReturnParams.Add(returnNode.Attributes["Name"].Value);
      }

      // add the list of return parameters the agent needs to write back to in the WS
      if (scReturnParams.Count > 0)
      {
        string[] s = new string[scReturnParams.Count];
        scReturnParams.CopyTo(s, 0);
        inputParams.Add(wsValuePrefix + "_ReturnParams", s);
      }
    }

    private string ProcessUpdateNodes(XmlNode parentNode)
    {
      string sRet = "";
			
      XmlNodeList nlUpdates = null;
			
      // XPath from a document node must start at the root element, so its name is read first. A
      // root <Updates> gives "Updates/UpdateRows". Either way, only direct children are matched.
      if (parentNode is XmlDocument)
      {
        XmlNodeReader rdr = new XmlNodeReader(parentNode);
        rdr.MoveToContent();
        nlUpdates = parentNode.SelectNodes(string.Format("{0}/UpdateRows", rdr.Name));
      }
      else
      {
        nlUpdates = parentNode.SelectNodes(@"./UpdateRows"); 
      }
      foreach (XmlNode n in nlUpdates)
      {
				
        // A new table per node, so duplicate keys can only arise within one node.
        Hashtable inputParams = new Hashtable();
        inputParams.Add("UpdateRowsNode", n);

        XmlNode getCommandNode = n.SelectSingleNode(@"./GetCommand");
        // A missing GetCommand or UpdateCommand throws and stops the loop. Nodes before it have
        // already run their commands.
        if (getCommandNode != null)
        {
          // the GetCommand node is required
          ParseCommand(getCommandNode, inputParams, "GetDataForXmlUpdate");
        }
        else
        {
          // missing the get command
          throw new XmlException("The UpdateRows node is missing the required GetCommand");
        }

        XmlNode updateCommandNode = n.SelectSingleNode(@"./UpdateCommand");
        if (updateCommandNode != null)
        {
          // the UpdateCommand node is required
          ParseCommand(updateCommandNode, inputParams, "UpdateDataForXmlUpdate");
        }
        else
        {
          // missing the update command
          throw new XmlException("The UpdateRows node is missing the required UpdateCommand");
        }

        EntityService entityService = new EntityService(EntityService.GetDefaultConnection(this.workingSet));
        // In trial mode this calls "SharedBusinessCommands:UpdateRowsFromXml_TrialRun", a
        // differently named command.
        Hashtable outputParams = entityService.ExecuteAndReturn("SharedBusinessCommands:UpdateRowsFromXml" + CommandSuffix, inputParams, new string[] { "XmlNodesProcessed" });

        // A node whose command returns nothing adds nothing. The fragments are joined in document
        // order.
        if (outputParams.Contains("XmlNodesProcessed"))
        {
          sRet += (string)outputParams["XmlNodesProcessed"];
        }
      }
			
      return sRet;
		}
		
    /// <summary>
    /// Handle the InsertRows nodes
    /// </summary>
    /// <param name="parentNode">Parent XmlNode</param>
    /// <returns>xml with all processed insert record PKs concatenated together</returns>
    private string ProcessInsertNodes(XmlNode parentNode)
    {
      string sRet = "";
			
      XmlNodeList insertNodes = null;
			
      if (parentNode is XmlDocument)
      {
        XmlNodeReader rdr = new XmlNodeReader(parentNode);
        rdr.MoveToContent();
        insertNodes = parentNode.SelectNodes(string.Format("{0}/InsertRows", rdr.Name));
      }
      else
      {
        insertNodes = parentNode.SelectNodes(@"./InsertRows");
      }
      // Same flow as the update nodes, with the key "InsertRowsNode" and the "...ForXmlInsert"
      // prefixes.
      foreach (XmlNode n in insertNodes)
      {
        Hashtable inputParams = new Hashtable();
        inputParams.Add("InsertRowsNode", n);

        XmlNode getCommandNode = n.SelectSingleNode(@"./GetCommand");
        if (getCommandNode != null)
        {
          // the GetCommand node is required
          ParseCommand(getCommandNode, inputParams, "GetDataForXmlInsert");
        }
        else
        {
          // missing the get command
          throw new XmlException("The InsertRows node is missing the required GetCommand element");
        }

        XmlNode updateCommandNode = n.SelectSingleNode(@"./UpdateCommand");
        if (updateCommandNode != null)
        {
          // the UpdateCommand node is required
          ParseCommand(updateCommandNode, inputParams, "UpdateDataForXmlInsert");
        }
        else
        {
          // missing the update command
          throw new XmlException("The InsertRows node is missing the required UpdateCommand element");
        }

        EntityService entityService = new EntityService(EntityService.GetDefaultConnection(this.workingSet));
        Hashtable outputParams = entityService.ExecuteAndReturn("SharedBusinessCommands:InsertRowsFromXml" + CommandSuffix, inputParams, new string[] { "XmlNodesProcessed" });

        if (outputParams.Contains("XmlNodesProcessed"))
        {
          sRet += (string)outputParams["XmlNodesProcessed"];
        }
      }
			
      return sRet;
    }

    /// <summary>
    /// Determines the suffix to add to the command name
    /// </summary>
    private string CommandSuffix
    {
      get
      {
        // TrialRun only changes the nested command names; this agent writes no data itself.
        string retVal = "";

        if (this.TrialRun)
        {
          retVal = "_TrialRun";
        }

        return retVal;
      }
    }

    /// <summary>
    /// The name of the working set value to get that contains the XmlNode to process
    /// </summary>
    [Description("The name of a WorkingSet value that contains an XmlNode to use for the update")]
    public string XmlNodeName
    {
      get
      {
        return _xmlNodeName;
      }
      set
      {
        _xmlNodeName = value;
      }
    }

    /// <summary>
    /// Indicates if the node must be in the working set.
    /// </summary>
    [Description("Indicates if the specified node name is required to be in the working set")]
    public bool RequireXmlNode
    {
      get
      {
        return _bRequireNode;
      }
      set
      {
        _bRequireNode = value;
      }
    }

    /// <summary>
    /// Indicates if the Agent should be run in "trial" mode and perform no database updates.
    /// </summary>
    [Description("Set this agent to trial run mode where no database updates should be performed")]
    public bool TrialRun
    {
      get
      {
        return _bTrialRun;
      }
      set
      {
        _bTrialRun = value;
      }
    }
  } // end class XmlDataUpdatesAgent
} // end namespace Sage.Business.Shared
