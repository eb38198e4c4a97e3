/*
 * Tests that SocialInsuranceNumberValidationAgent, once activated on a table of a named data set,
 * checks later edits to the listed SIN columns and posts a RowColumnException as a "Warning" on
 * the global message board. The handlers are subscribed on the global board of a separate
 * WorkingSet, so they receive messages raised through the agent's working set. The
 * IsPerformingUndo handler answers with the current value of undoing, which switches the warning
 * off.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Sage.AOF;
using Sage.Business.Shared.GovernmentFields;
using Sage.Data.AOF;
using Sage.Messaging;
using Xunit;

namespace Sage.Business.Shared.Tests
{
    /// <summary>
    /// The only tests that listen on the global message board.
    /// </summary>
    public class SocialInsuranceNumberValidationAgentTests
    {
        [Fact]
        public void WarnsOfBadSinUnlessUndoing()
        {
            bool undoing = false;
            List<object> warnings = new List<object>();
            IMessageBoard board = new WorkingSet().MessageBoard(WorkingSetScope.Global);
            // Each warning's data is collected, and null is returned as the reply.
            board.Subscribe(new MessageTypeDescriptor("Warning").Xml, (message, data) => { warnings.Add(data); return null; });
            board.Subscribe(new MessageTypeDescriptor("IsPerformingUndo").Xml,
                (message, data) => new Dictionary<string, string> { { "IsPerformingUndo", XmlConvert.ToString(undoing) } });

            DataSet payroll = new DataSet("Payroll");
            DataTable employee = payroll.Tables.Add("Employee");
            employee.Columns.Add("SIN");
            employee.Columns.Add("Name");
            // This row exists before Activate, and no warning is expected from it.
            DataRow row = employee.Rows.Add("130 692 544", "Ann");
            WorkingSet workingSet = new WorkingSet();
            workingSet.SetValue("Payroll", payroll);
            SocialInsuranceNumberValidationAgent agent = new SocialInsuranceNumberValidationAgent();
            agent.DataSetName = "Payroll";
            agent.DataTableName = "Employee";
            agent.SocialInsuranceNumberColumns.Add("SIN");
            agent.Activate(workingSet);

            row["SIN"] = "123 456 789";
            RowColumnException warning = Assert.IsType<RowColumnException>(Assert.Single(warnings));
            Assert.Equal("SIN", warning.BadColumnName);
            // The warning names the bad column and carries the check-digit message.
            Assert.Equal("Incorrect check digit - the check digit should be 2.", warning.Message);

            // The dashed form raises no warning, and Name is not a listed column, so "123" there
            // is not checked.
            row["SIN"] = "130-692-544";
            row["Name"] = "123";
            // Once the board reports an undo in progress, an invalid number raises no further
            // warning.
            undoing = true;
            row["SIN"] = "123 456 789";
            Assert.Single(warnings);

            SocialInsuranceNumberValidationAgent missing = new SocialInsuranceNumberValidationAgent();
            missing.DataTableName = "Employee";
            // Without DataSetName, Activate is expected to throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => missing.Activate(workingSet));
        }
    }
}
