/*
 * Inserts one new DataTable row for each InsertRow element, and each qualifying
 * ConditionalInsertRow element, that XmlUpdatesBaseAgent selects from a working-set XML node. The
 * base class finds the table and filters the elements. This class only maps each element's
 * children onto the columns of a fresh row.
 */
using System;
using System.ComponentModel;

using System.Data;
using System.Xml;

namespace Sage.Business.Shared
{
    /// <summary>
    /// Summary description for InsertRowsFromXmlAgent.
    /// </summary>
    [
        Description("Inserts database rows based on an InsertRows xml node"),
        Category("Business"),
    ]
    public class InsertRowsFromXmlAgent : XmlUpdatesBaseAgent
    {
        #region Fields
        /// <summary>
        /// Default working-set key holding the XmlNode that contains the insert elements.
        /// </summary>
        private string _xmlNodeName = "InsertRowsNode";
        #endregion Fields

        #region Constructor
        public InsertRowsFromXmlAgent()
        {
        }
        #endregion Constructor

        #region Event Handlers
        protected override void UpdateFromNode(XmlNode node, DataTable dt)
        {
            InsertRow(dt, node);
        }
        #endregion Event Handlers

        #region Informational Methods
        private static void InsertRow(DataTable table, XmlNode node)
        {
            DataRow row = table.NewRow();

            // fill out by column names. Extra elements are silently ignored
            foreach (XmlNode n in node.ChildNodes)
            {
                // Child element names are matched to column names. For
                // <InsertRow><Name>A</Name><Note>x</Note></InsertRow> against a table with only a
                // Name column, just Name is set and Note is skipped.
                if (row.Table.Columns.Contains(n.Name))
                {
                    try
                    {
                        // Text the column cannot store raises ArgumentException, which is
                        // swallowed. That column keeps its default value while the row is still
                        // added.
                        row[n.Name] = n.InnerText;
                    }
                    catch (ArgumentException )
                    {
                    }
                }
            }
            table.Rows.Add(row);
        }

        #endregion Informational Methods

        #region Public Properties
        [
            Description("The name of a WorkingSet value that contains an XmlNode to use for the insert"),
        ]
        public override string XmlNodeName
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

        protected override string NodeType
        {
            get
            {
                return "InsertRow";
            }
        }

        protected override string ConditionalNodeType
        {
            get
            {
                return "ConditionalInsertRow";
            }
        }
        #endregion Public Properties
    }
}
