using System;
using System.Data;
using System.Collections.Specialized;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Diagnostics;
using Sage.Messaging;
using System.Xml;

namespace Sage.Business.Shared.GovernmentFields
{
  /// <summary>
  /// In cases where a DataSet/Table is created programmatically, the column validation performed by 
  /// the table definition does not get executed.  This agent can be used to validate data in the 
  /// SocialInsuranceNumber columns by handling the ColumnChanging event and performing the validation 
  /// at that time.
  /// </summary>
  public class SocialInsuranceNumberValidationAgent : Agent
  {
    private bool   _bChanged = false;	
    private string _dataSetName = "";
    private string _dataTableName = "";
    private StringCollection _sinColumns = new StringCollection();
    /// <summary>
    /// Holds the warning from ColumnChanging until ColumnChanged for the same column sends it.
    /// </summary>
    private RowColumnException _warning = null;

    /// <summary>
    /// Constructor
    /// </summary>
    public SocialInsuranceNumberValidationAgent() 
    {
    }

    /// <summary>
    /// Attach to the ColumnChanging event of the DataTable that is in the WorkingSet.
    /// </summary>
    protected override void OnActivate()
    {
      DataTable dt = this.GetDataTable();

      if(dt != null)
      {
        // Both handlers are needed. ColumnChanging finds the problem against the proposed value,
        // and ColumnChanged reports it once the change is applied.
        dt.ColumnChanged += new DataColumnChangeEventHandler(dt_ColumnChanged);
        dt.ColumnChanging += new DataColumnChangeEventHandler(dt_ColumnChanging);
      }			
    }

    /// <summary>
    /// Get the DataTable object from the working set.  If DataSetName was not specified, the 
    /// WorkingSet is checked for a DataTable object using the DataTableName.  Otherwise
    /// retrieve a DataTable object using the DataTableName from a DataSet object stored in 
    /// the WorkingSet using the DataSetName.
    /// </summary>
    /// <returns>DataTable</returns>
    private DataTable GetDataTable()
    {
      // make sure we have a datatable name
      ArgumentValidator.ValidateNonEmptyString(DataTableName, "DataTableName", this.GetType().FullName);      

      // try to get the table
      DataTable dt = null;

      // If we aren't given a dataset name, just look for the datatable in the 
      // working set
      if (DataSetName != null && DataSetName != string.Empty)
      {
        // When DataSetName is set, the table is looked up only inside that DataSet, never directly
        // in the working set.
        if (workingSet.Contains(DataSetName))
        {
          DataSet ds = (DataSet)workingSet.GetValue(DataSetName);
          if (ds != null && ds.Tables.Contains(DataTableName))
          {
            dt = ds.Tables[DataTableName];
          }
        }
      }
      else if(workingSet.Contains(DataTableName))
      {
        dt = (DataTable)workingSet.GetValue(DataTableName);
      }

      ArgumentValidator.ValidateNonNullReference(dt, "DataTable", this.GetType().FullName);

      return dt;
    }

    /// <summary>
    /// Handle the ColumnChanging event
    /// </summary>
    private void dt_ColumnChanging(object sender, DataColumnChangeEventArgs e)
    {
      // The cheap checks run before OkToValidate, which sends a message. DBNull.Value.ToString()
      // is empty, so clearing a column is never validated.
      if (this._sinColumns.Contains(e.Column.ColumnName)
          && this._bChanged == false
          && e.ProposedValue.ToString() != String.Empty
          && !e.ProposedValue.Equals(e.Row[e.Column])
          && this.OkToValidate(e.Row.Table))
      {
        GovernmentFieldValidation gfv = new GovernmentFieldValidation();
        if (!gfv.IsValidSin(e.ProposedValue.ToString()))
        {
          // This only records an informational warning. Nothing is thrown, so the invalid value is
          // still accepted.
          this._warning = new RowColumnException(e.Row, e.Column.ColumnName, gfv.ErrorInfo, DataRowAction.Nothing, RowColumnException.MessageType.Info);
        }
      }
    }

    /// <summary>
    /// Handle the ColumnChanged event
    /// </summary>
    private void dt_ColumnChanged(object sender, DataColumnChangeEventArgs e)
    {
      // if we have a warning - send it now
      if(this._warning != null && this._warning.BadColumnName == e.Column.ColumnName)
      {
        this.workingSet.MessageBoard(WorkingSetScope.Global).SendMessage(new MessageTypeDescriptor("Warning").Xml, this._warning);
        // Cleared after sending so each warning goes out once.
        this._warning = null;
      }
    }

    /// <summary>
    /// Find out if we should skip validation because we are performing an Undo
    /// </summary>
    /// <param name="dt">DataTable to test</param>
    /// <returns>true or false</returns>
    private bool OkToValidate(DataTable dt)
    {
      WorkingSet ws = new WorkingSet();
      MessageTypeDescriptor msgDesc = new MessageTypeDescriptor("IsPerformingUndo");
      // Every global responder is asked whether an undo is in progress on this table.
      string sMsgResponses = ws.MessageBoard(WorkingSetScope.Global).SendMessage(msgDesc.Xml, dt);
      MessageResponseCollection mrc = new MessageResponseCollection(sMsgResponses);

      bool bResult = true;

      if (mrc.SuccessCount > 0)
      {
        foreach (ISuccessResponse sr in mrc.Successes)
        {
          IReturnParam ipr = sr.ReturnParams.Find("IsPerformingUndo");
          if (ipr != null)
          {
            // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" and throws on anything
            // else.
            bResult = !XmlConvert.ToBoolean(ipr.Value);
          }

          // Stop at the first responder reporting an undo, so a later responder cannot set
          // validation back on.
          if (bResult == false)
          {
            break;
          }
        } // end foreach
      }

      return bResult;
    }

    /// <summary>Name of the DataSet object to retrieve from the WorkingSet to validate.</summary>
    public string DataSetName 
    {
      get { return this._dataSetName; }
      set { this._dataSetName = value; }
    }

    /// <summary>Name of the DataTable object to retrieve from the WorkingSet or a DataSet object in the WorkingSet to validate.</summary>
    public string DataTableName
    {
      get { return this._dataTableName; }
      set { this._dataTableName = value; }
    }

    /// <summary>A collection of SocialInsuranceNumber column names to validate.</summary>
    public StringCollection SocialInsuranceNumberColumns
    {
      get { return this._sinColumns; }
    }
  } // end class SocialInsuranceNumberValidationAgent
}
