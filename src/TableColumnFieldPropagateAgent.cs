/*
 * Copies values from mapped columns of a source DataTable into the first row of a destination
 * DataTable as the source values change. Activation only finds the source table and subscribes to
 * its ColumnChanged event; the copying happens later, in that handler. Both tables are found by
 * name in the working set, first inside a named DataSet and then as a standalone DataTable. The
 * destination is looked up again on every change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

using Sage.AOF;
using Sage.Diagnostics;
using Sage.Business.AOF;

namespace Sage.Business.Shared
{
    /// <summary>
    /// Summary description for TableColumnFieldPropagateAgent.
    /// </summary>
    /// 
    [
        Description("Propagates changed values from one table column to another"),
        Category("Business"),
    ]
    public class TableColumnFieldPropagateAgent : Agent
    {
        #region Fields

        /// <summary>
        /// Maps source column names to destination column names. It has no default, so it must be
        /// assigned before any source column changes.
        /// </summary>
        Hashtable _sourceDestinationMapper;
        private string _sourceDataSetName = "";
        private string _sourceDataTableName = "";
        private string _destinationDataSetName = "";
        private string _destinationDataTableName = "";
        #endregion Fields

        #region Constructor
        public TableColumnFieldPropagateAgent()
            : base()
        {
        }
        #endregion Constructor

        #region Event Handlers
        protected override void OnActivate()
        {
            DataTable table = GetSourceTable();

            // Without a source table no handler is attached, and later changes are not propagated.
            if (table != null)
            {
                table.ColumnChanged += new DataColumnChangeEventHandler(sourceDataTable_ColumnChanged);
            }

        }
        #endregion Event Handlers

        #region Public Properties
        public string SourceDataSetWorkingSetName
        {
            get
            {
                return _sourceDataSetName;
            }

            set
            {
                _sourceDataSetName = value;
            }
        }

        public string SourceDataTableName
        {
            get
            {
                return _sourceDataTableName;
            }

            set
            {
                _sourceDataTableName = value;
            }
        }

        public string DestinationDataSetWorkingSetName
        {
            get
            {
                return _destinationDataSetName;
            }

            set
            {
                _destinationDataSetName = value;
            }
        }

        public string DestinationDataTableName
        {
            get
            {
                return _destinationDataTableName;
            }

            set
            {
                _destinationDataTableName = value;
            }
        }

        public Hashtable ColumnMappingTable
        {
            get
            {
                return _sourceDestinationMapper;
            }
            set
            {
                _sourceDestinationMapper = value;
            }
        }
        #endregion Public Properties

        #region Informational Methods
        private DataTable GetSourceTable()
        {
            return GetDataSetDataTable(SourceDataSetWorkingSetName, SourceDataTableName);
        }

        private DataTable GetDestinationTable()
        {
            return GetDataSetDataTable(DestinationDataSetWorkingSetName, DestinationDataTableName);
        }

        private DataTable GetDataSetDataTable(string sWSDSName, string sDTName)
        {
            DataTable dataTable = null;
            DataSet workingSetDataSet = null;

            if (sWSDSName != null && sWSDSName.Length > 0 && this.workingSet.Contains(sWSDSName))
            {
                workingSetDataSet = (DataSet)this.workingSet.GetValue(sWSDSName);
            }

            // A table inside the named DataSet takes precedence over a working-set value with the
            // same table name.
            if (workingSetDataSet != null && sDTName != null && sDTName.Length > 0 && workingSetDataSet.Tables.Contains(sDTName))
            {
                dataTable = workingSetDataSet.Tables[sDTName];
            }

            // Fallback used when no DataSet name is given or the DataSet lacks the table.
            if (dataTable == null && sDTName != null && sDTName.Length > 0 && this.workingSet.Contains(sDTName))
            {
                dataTable = (DataTable)this.workingSet.GetValue(sDTName);
            }

            return dataTable;
        }
        #endregion Informational Methods

        #region Event Handlers

        private void sourceDataTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // Only mapped columns propagate. Example: with mapping {"Price" -> "UnitPrice"},
            // setting Price to 10 in any source row writes 10 to the destination's
            // Rows[0]["UnitPrice"].
            if (ColumnMappingTable.Contains(e.Column.ColumnName))
            {
                String key = (String)ColumnMappingTable[e.Column.ColumnName];
               
                // Resolved at change time, so the destination need not exist when the agent is
                // activated.
                DataTable destTable = GetDestinationTable();

                // Destination columns marked read-only, for instance by ReadOnlyColumnsAgent, are
                // left untouched. The mapped column must exist in the destination.
                if ((destTable != null) && !destTable.Columns[key].ReadOnly)
                {
                    // ProposedValue is the value just written to the source column. Only row 0 is
                    // written, so the destination must hold at least one row.
                    destTable.Rows[0][key] = e.ProposedValue;
                    // Ends any pending edit on that destination row.
                    destTable.Rows[0].EndEdit();
                }
            }
        }

        #endregion Event Handlers

    }
}
