/*
 * Unit tests that activate three agents directly on a hand-built WorkingSet, with no EntityService
 * or factory involved, and then assert on the working set or on the DataSet, DataTable and DataRow
 * objects it holds. Each test builds its own working set and data, so the tests share no state and
 * can run in any order.
 */
using System.Collections;
using System.Data;
using Sage.AOF;
using Xunit;

namespace Sage.Business.Shared.Tests
{
    public class DataTableAgentsTests
    {
        [Fact]
        public void ManipulatesWorkingSetValues()
        {
            WorkingSet workingSet = new WorkingSet();
            workingSet.SetValue("Old", 1);
            workingSet.SetValue("Replaced", 2);
            WorkingSetManipulatorAgent agent = new WorkingSetManipulatorAgent();
            // These calls can only record the changes, since the agent has no working set until
            // Activate; the assertions check that they take effect then.
            agent.AddWorkingSetValueOnActivate("New", "a");
            agent.SetWorkingSetValueOnActivate("Replaced", "b");
            agent.RemoveWorkingSetValueOnActivate("Old");
            // Removing a name the working set does not hold must not throw, or the activation
            // below would fail the test.
            agent.RemoveWorkingSetValueOnActivate("Absent");

            agent.Activate(workingSet);

            Assert.Equal("a", workingSet.GetValue("New"));
            Assert.Equal("b", workingSet.GetValue("Replaced"));
            // Net effect traced: New is added as "a", Replaced goes from 2 to "b", and Old is
            // gone.
            Assert.False(workingSet.Contains("Old"));
        }

        [Fact]
        public void MakesColumnsReadOnlyInDataSetOrWorkingSet()
        {
            DataSet shop = new DataSet("Shop");
            DataTable customer = shop.Tables.Add("Customer");
            customer.Columns.Add("Id");
            customer.Columns.Add("Name");
            DataTable order = new DataTable("Order");
            order.Columns.Add("Total");
            WorkingSet workingSet = new WorkingSet();
            workingSet.SetValue("Shop", shop);
            workingSet.SetValue("Order", order);

            // With DataSetWorkingSetName given, DataTableName is looked up among the tables of the
            // DataSet held under that name.
            ReadOnlyColumnsAgent agent = new ReadOnlyColumnsAgent();
            agent.DataSetWorkingSetName = "Shop";
            agent.DataTableName = "Customer";
            agent.ReadOnlyColumns.Add("Id");
            agent.Activate(workingSet);
            Assert.True(customer.Columns["Id"].ReadOnly);
            // Only the listed columns change; Name stays writable.
            Assert.False(customer.Columns["Name"].ReadOnly);

            // A fresh agent is used so that no DataSetWorkingSetName carries over; without one,
            // the test expects DataTableName to name a DataTable held directly in the working set.
            agent = new ReadOnlyColumnsAgent();
            agent.DataTableName = "Order";
            agent.ReadOnlyColumns.Add("Total");
            agent.Activate(workingSet);
            Assert.True(order.Columns["Total"].ReadOnly);
        }

        [Fact]
        public void PropagatesMappedColumnsUnlessReadOnly()
        {
            DataTable order = new DataTable("Order");
            order.Columns.Add("Customer");
            order.Columns.Add("Address");
            order.Columns.Add("Note");
            DataRow source = order.Rows.Add("Ann", "1 Main St", "");
            DataSet billing = new DataSet("Billing");
            DataTable invoice = billing.Tables.Add("Invoice");
            invoice.Columns.Add("BillTo");
            invoice.Columns.Add("ShipTo").ReadOnly = true;
            invoice.Columns.Add("Note");
            invoice.Rows.Add("Ann", "1 Main St", "");
            WorkingSet workingSet = new WorkingSet();
            workingSet.SetValue("Order", order);
            workingSet.SetValue("Billing", billing);

            TableColumnFieldPropagateAgent agent = new TableColumnFieldPropagateAgent();
            agent.SourceDataTableName = "Order";
            agent.DestinationDataSetWorkingSetName = "Billing";
            agent.DestinationDataTableName = "Invoice";
            // Keys are source column names and values are destination column names.
            agent.ColumnMappingTable = new Hashtable { { "Customer", "BillTo" }, { "Address", "ShipTo" } };
            agent.Activate(workingSet);

            // The edits come after Activate, so the test expects the agent to react to later
            // changes in the source table, not just copy values once.
            source["Customer"] = "Bob";
            source["Address"] = "2 High St";
            source["Note"] = "rush";

            // Traced: Bob reaches BillTo; ShipTo keeps 1 Main St because its column is read-only,
            // even though Address maps to it; Note stays empty because it is not in the mapping,
            // although both tables have a column of that name.
            Assert.Equal("Bob", invoice.Rows[0]["BillTo"]);
            Assert.Equal("1 Main St", invoice.Rows[0]["ShipTo"]);
            Assert.Equal("", invoice.Rows[0]["Note"]);
        }
    }
}
