/*
 * Shared processing for agents that change DataTable rows from an XML node held in the working
 * set. Activation reads the node named by XmlNodeName and resolves the target table from its
 * DataSetName and DataTableName attributes. It passes each direct child of type NodeType to the
 * subclass's UpdateFromNode, then each ConditionalNodeType child whose service check succeeds.
 * Elements with a Culture attribute are used only when it matches the current culture. The outer
 * XML of every applied element is stored under XmlNodesProcessed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml;

using Sage.AOF;
using Sage.Diagnostics;
using Sage.Business.AOF;
using System.Text;

namespace Sage.Business.Shared
{
	/// <summary>
	/// Summary description for XmlUpdatesBaseAgent.
	/// </summary>
	public abstract class XmlUpdatesBaseAgent : Agent
	{
		#region Fields
		public const string XmlNodesProcessedReturnString = "XmlNodesProcessed";

		/// <summary>
		/// In a trial run no table is looked up and UpdateFromNode is never called. Conditional
		/// service checks still run, and XmlNodesProcessed still lists the elements that would
		/// apply.
		/// </summary>
		private bool _bTrialRun;
		#endregion Fields

		public XmlUpdatesBaseAgent()
		{
		}

		#region Event Handlers
		protected override void OnActivate()
		{
			ArgumentValidator.ValidateNonEmptyString(XmlNodeName, "XmlNodeName", this.GetType().Name);

			XmlNode xn = (XmlNode)workingSet.GetValue(XmlNodeName);
			StringBuilder sb = new StringBuilder();

			DataTable dt = null;

			if (!TrialRun)
			{
				dt = GetDataTable(xn);
			}

			// do InsertRow/UpdateRow's first, then do ConditionalUpdateRow's

			// grab any non-ConditionalInsert nodes
			XmlNodeList list = xn.SelectNodes(String.Format("./{0}", NodeType));
			// Only direct children match the "./NodeType" path; nested elements with the same name
			// are not visited.
			foreach (XmlNode n in list)
			{
				if (CultureCheck(n))
				{
					if (!TrialRun)
					{

						UpdateFromNode(n, dt);
					}
					sb.Append(n.OuterXml);
				}
			}

			XmlNodeList conditionalNodes = xn.SelectNodes(String.Format("./{0}", ConditionalNodeType));
			foreach (XmlNode n in conditionalNodes)
			{
				// MeetsConditions is evaluated first, so its service call is made even for
				// elements that the Culture check then excludes.
				if (MeetsConditions(n) && CultureCheck(n))
				{
					if (!TrialRun)
					{
						UpdateFromNode(n, dt);
					}
					sb.Append(n.OuterXml);
				}
			}

			workingSet.SetValue(XmlNodesProcessedReturnString, sb.ToString());


		}
		#endregion Event Handlers

		#region Informational Methods
		private static bool CultureCheck(XmlNode node)
		{
			// Exact string comparison with the culture name: Culture="en-US" applies only when the
			// current culture name is "en-US".
			return (node.Attributes["Culture"] == null || System.Threading.Thread.CurrentThread.CurrentCulture.Name == node.Attributes["Culture"].InnerText);
		}


		private bool MeetsConditions(XmlNode conditionalNode)
		{
			bool retValue = false;
			XmlNodeReader xnr = new XmlNodeReader(conditionalNode);
			xnr.MoveToContent(); // move past insignificant nodes

			// All four attributes must be present and non-empty; otherwise the whole activation
			// stops with an XmlException.
			if (xnr["Command"] != null && xnr["Command"].Length > 0 &&
				xnr["Service"] != null && xnr["Service"].Length > 0 &&
				xnr["ReturnParam"] != null && xnr["ReturnParam"].Length > 0 &&
				xnr["SuccessValue"] != null && xnr["SuccessValue"].Length > 0)
			{
				EntityService es = new EntityService(EntityService.GetDefaultConnection(workingSet));
				string req = String.Format("{0}:{1}", xnr["Service"], xnr["Command"]);
				System.Collections.Hashtable returnedParams = 
					es.ExecuteAndReturn(req, new string[] { xnr["ReturnParam"] });

				object returnValue = returnedParams[xnr["ReturnParam"]];

				// A missing or null returned value counts as not meeting the condition.
				if (returnValue != null)
				{
					// SuccessValue is converted to the returned value's type before comparing, so
					// a returned Int32 1 and SuccessValue "1" compare equal. When the conversion
					// raises InvalidCastException, the comparison falls back to ToString.
					try
					{
						// maybe ValueType
						object successVal = System.Convert.ChangeType(xnr["SuccessValue"], returnValue.GetType());
					
						if (successVal != null && successVal.Equals(returnValue))
						{
							retValue = true;
						}
					}
					catch (InvalidCastException)
					{
						// if the object doesn't implement IConvertible, we'll watch for a ToString() match
						string successStr = xnr["SuccessValue"];
						if (returnValue.ToString() == successStr)
						{
							retValue = true;
						}
					}
				}
			}
			else
			{
				throw new XmlException("Missing one of the required parameters to process the ConditionalUpdateRow node");
			}

			return retValue;
		}

		private DataTable GetDataTable(XmlNode updateRowsNode)
		{
			string dataSetName = "";
			string dataTableName = "";

			XmlAttribute xaDataSet = updateRowsNode.Attributes["DataSetName"];
			if (xaDataSet != null)
			{
				dataSetName = xaDataSet.Value;
			}

			XmlAttribute xaDataTable = updateRowsNode.Attributes["DataTableName"];
			if (xaDataTable != null)
			{
				dataTableName = xaDataTable.Value;
			}

			// At least one of the two attributes is required. DataSetName wins, and without
			// DataTableName the DataSet's first table is used; DataSetName="Orders" alone selects
			// Orders.Tables[0].
			if (dataSetName.Length == 0 && dataTableName.Length == 0)
			{
				throw new ArgumentException("The node does not contain a DataSetName or DataTableName.");
			}

			DataTable dt = null;
			if (dataSetName.Length > 0)
			{
				DataSet ds = (DataSet)workingSet.GetValue(dataSetName);
				if (dataTableName.Length > 0)
				{
					dt = ds.Tables[dataTableName];
				}
				else
				{
					dt = ds.Tables[0];
				}
			}
			else
			{
				dt = (DataTable)workingSet.GetValue(dataTableName);
			}

			return dt;
		}
		#endregion Informational Methods

		#region Abstracts
		[
			Description("The name of a WorkingSet value that contains an XmlNode to use for the update")
		]
		public abstract string XmlNodeName
		{
			get;
			set;
		}

		protected abstract string NodeType
		{
			get;
		}

		protected abstract string ConditionalNodeType
		{
			get;
		}

		/// <summary>
		/// Applies one selected element to the resolved table.
		/// </summary>
		protected abstract void UpdateFromNode(XmlNode node, DataTable dt);
		#endregion Abstracts


		#region Public Properties
		[
			Description("Set this agent to trial run mode where no database updates should be performed")
		]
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
		#endregion Public Properties

	}
}
