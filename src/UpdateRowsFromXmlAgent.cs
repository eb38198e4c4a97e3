/*
 * Updates existing rows of a DataTable from the UpdateRow elements, and the qualifying
 * ConditionalUpdateRow elements, that XmlUpdatesBaseAgent selects from a working-set XML node. For
 * each element, an optional Select attribute filters the rows. Every child element's text is then
 * written to the same-named column of each chosen row.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml;

namespace Sage.Business.Shared
{
    /// <summary>
    /// Summary description for UpdateRowsFromXmlAgent.
    /// </summary>
    [
        Category("Business"),
        Description("Updates database rows based on an UpdateRows xml node"),
    ]
    public class UpdateRowsFromXmlAgent : XmlUpdatesBaseAgent
    {
        #region Fields
        private string _xmlNodeName = "UpdateRowsNode";
        #endregion Fields

        #region Constructor
        public UpdateRowsFromXmlAgent()
        {
        }
        #endregion Constructor

        #region Event Handlers
        protected override void UpdateFromNode(XmlNode node, DataTable dt)
        {
            string select = "";

            // Select holds a DataTable.Select filter expression, for example Select="Status =
            // 'Open'". When it is absent, the empty string makes every row a target.
            XmlAttribute xaSelect = node.Attributes["Select"];
            if (xaSelect != null)
            {
                select = xaSelect.Value;
            }

            UpdateRows(GetRowsForUpdate(dt, select), node);
        }
        #endregion Event Handlers

        #region Informational Methods
        private static void UpdateRows(DataRow[] rows, XmlNode node)
        {
            // go through rows updating data
            foreach (DataRow row in rows)
            {
                // fill out by column names. Extra elements are silently ignored
                foreach (XmlNode n in node.ChildNodes)
                {
                    // As with inserts, child elements without a matching column are ignored.
                    // Values the column rejects with ArgumentException leave that column unchanged
                    // in that row.
                    if (row.Table.Columns.Contains(n.Name))
                    {
                        try
                        {
                            row[n.Name] = n.InnerText;
                        }
                        catch (ArgumentException )
                        {
                        }
                    }
                }
            }
        }

        private static DataRow[] GetRowsForUpdate(DataTable dt, string select)
        {
            DataRow[] rows = null;

            // A filter that matches no rows gives an empty array, and nothing is updated.
            if (select.Length > 0)
            {
                rows = dt.Select(select);
            }
            else
            { 
                // get all the rows
                rows = new DataRow[dt.Rows.Count];
                // Copying into an array gives a fixed list of the rows present at this moment to
                // loop over.
                dt.Rows.CopyTo(rows, 0);
            }

            return rows;        }
        #endregion Informational Methods

        #region Public Properties
        [
            Description("The name of a WorkingSet value that contains an XmlNode to use for the update"),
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
                return "UpdateRow";
            }
        }

        protected override string ConditionalNodeType
        {
            get
            {
                return "ConditionalUpdateRow";
            }
        }
        #endregion Public Properties
    }
}
