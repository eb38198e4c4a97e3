/*
 * Marks a configured list of columns read-only on a DataTable held in the agent's working set. On
 * activation the table is looked up by name, first inside a named DataSet and then as a standalone
 * working-set value. Each name in ReadOnlyColumns is then applied to it, and when no table is
 * found nothing changes.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;

using Sage.AOF;
using Sage.Diagnostics;
using Sage.Business.AOF;

namespace Sage.Business.Shared
{
    /// <summary>
    /// Summary description for ReadOnlyColumnsAgent.
    /// </summary>
    /// 
    [
    Description("Sets specified column to read-only"),
    Category("Business"),
    ]
    public class ReadOnlyColumnsAgent : Agent
    {
        #region Fields
        private string _sDataSetName = "";
        private string _sDataTableName = "";
        /// <summary>
        /// Filled by callers through the get-only ReadOnlyColumns property; every name must match a
        /// column in the resolved table.
        /// </summary>
        private StringCollection _scReadOnlyColumns = new StringCollection();
        #endregion Fields

        #region Constructor
        public ReadOnlyColumnsAgent()
            : base()
        {
        }
        #endregion Constructor

        #region Event Handlers
        protected override void OnActivate()
        {
            DataTable table = GetTable();

            if (table != null)
            {
                foreach (String columnName in _scReadOnlyColumns)
                {
                    // Columns set read-only here are skipped by TableColumnFieldPropagateAgent
                    // when it copies values into them.
                    table.Columns[columnName].ReadOnly = true;
                }
            }
        }
        #endregion Event Handlers

        #region Informational Methods
        private DataTable GetTable()
        {
            return GetDataSetDataTable(DataSetWorkingSetName, DataTableName);
        }

        private DataTable GetDataSetDataTable(string sWSDSName, string sDTName)
        {
            DataTable dataTable = null;
            DataSet workingSetDataSet = null;

            // With the default empty names, neither lookup runs and GetTable returns null.
            if (sWSDSName != null && sWSDSName.Length > 0 && workingSet.Contains(sWSDSName))
            {
                workingSetDataSet = (DataSet)workingSet.GetValue(sWSDSName);
            }

            // A table found in the DataSet wins. For example, DataSet "Order" holding table
            // "Lines" returns that table even if the working set also has a value named "Lines".
            if (workingSetDataSet != null && sDTName != null && sDTName.Length > 0 && workingSetDataSet.Tables.Contains(sDTName))
            {
                dataTable = workingSetDataSet.Tables[sDTName];
            }

            // Fallback: the table name is used as a working-set key holding a DataTable directly,
            // also when the DataSet lacks that table.
            if (dataTable == null && sDTName != null && sDTName.Length > 0 && workingSet.Contains(sDTName))
            {
                dataTable = (DataTable)workingSet.GetValue(sDTName);
            }

            return dataTable;
        }
        #endregion Informational Methods

        #region Public Properties
        public string DataSetWorkingSetName
        {
            get
            {
                return _sDataSetName;
            }

            set
            {
                _sDataSetName = value;
            }
        }

        public string DataTableName
        {
            get
            {
                return _sDataTableName;
            }

            set
            {
                _sDataTableName = value;
            }
        }

        public StringCollection ReadOnlyColumns
        {
            get
            {
                return _scReadOnlyColumns;
            }
        }
        #endregion Public Properties
    }
}
