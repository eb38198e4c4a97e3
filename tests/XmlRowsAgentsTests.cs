/*
 * Tests UpdateRowsFromXmlAgent and InsertRowsFromXmlAgent directly, without a service. Activate
 * places the parsed element under the agent's XmlNodeName and the target data under "Data", then
 * reads back XmlNodesProcessed. Conditional row nodes call the Rules service's Answer command,
 * which always returns "yes", and apply only when that answer equals their SuccessValue. The
 * static constructor registers Rules once for the whole class.
 */
using System;
using System.Data;
using System.Xml;
using Sage.AOF;
using Xunit;

namespace Sage.Business.Shared.Tests
{
    public class XmlRowsAgentsTests
    {
        private const string Conditions = "Service=\"Rules\" Command=\"Answer\" ReturnParam=\"Answer\"";

        static XmlRowsAgentsTests()
        {
            TestService.Register("Rules").On("Answer", ws => ws.SetValue("Answer", "yes"));
        }

        private static DataTable Customers()
        {
            DataTable customer = new DataTable("Customer");
            customer.Columns.Add("Id", typeof(int));
            customer.Columns.Add("City");
            customer.Columns.Add("Region");
            // Region starts empty, so any value written by a conditional update is visible.
            customer.Rows.Add(1, "Calgary", "");
            customer.Rows.Add(2, "Toronto", "");
            return customer;
        }

        private static XmlNode Node(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        private static string Activate(XmlUpdatesBaseAgent agent, string xml, object data)
        {
            WorkingSet workingSet = new WorkingSet();
            workingSet.SetValue(agent.XmlNodeName, Node(xml));
            // The node's DataSetName or DataTableName attribute names this entry, which may hold
            // either a DataSet or a DataTable.
            workingSet.SetValue("Data", data);
            agent.Activate(workingSet);
            return (string)workingSet.GetValue("XmlNodesProcessed");
        }

        /// <summary>
        /// In order: a Select update with an element that matches no column, an update without
        /// Select that has a Culture attribute, and two conditional updates without Select, one
        /// expecting "yes" and one "no".
        /// </summary>
        private const string Updates =
            "<UpdateRows DataSetName=\"Data\" DataTableName=\"Customer\">" +
            "<UpdateRow Select=\"Id = 1\"><City>Regina</City><Unknown>x</Unknown></UpdateRow>" +
            "<UpdateRow Culture=\"zz-ZZ\"><City>Nowhere</City></UpdateRow>" +
            "<ConditionalUpdateRow " + Conditions + " SuccessValue=\"yes\"><Region>West</Region></ConditionalUpdateRow>" +
            "<ConditionalUpdateRow " + Conditions + " SuccessValue=\"no\"><Region>East</Region></ConditionalUpdateRow>" +
            "</UpdateRows>";

        [Fact]
        public void UpdatesSelectedRowsAndPassingConditions()
        {
            DataSet data = new DataSet();
            DataTable customer = Customers();
            data.Tables.Add(customer);

            string processed = Activate(new UpdateRowsFromXmlAgent(), Updates, data);

            // Only row 1 changes City; the unmatched Unknown element is ignored, and the update
            // without Select changes nothing.
            Assert.Equal(new object[] { "Regina", "Toronto" }, new[] { customer.Rows[0]["City"], customer.Rows[1]["City"] });
            // Both rows get West, so a conditional update without Select applies to every row,
            // while the "no" node applies nowhere.
            Assert.Equal(new object[] { "West", "West" }, new[] { customer.Rows[0]["Region"], customer.Rows[1]["Region"] });
            // Only applied nodes are listed, one after another, with no wrapping element.
            Assert.Equal(
                "<UpdateRow Select=\"Id = 1\"><City>Regina</City><Unknown>x</Unknown></UpdateRow>" +
                "<ConditionalUpdateRow " + Conditions + " SuccessValue=\"yes\"><Region>West</Region></ConditionalUpdateRow>",
                processed);
        }

        [Fact]
        public void TrialRunChangesNothing()
        {
            DataSet data = new DataSet();
            DataTable customer = Customers();
            data.Tables.Add(customer);
            UpdateRowsFromXmlAgent agent = new UpdateRowsFromXmlAgent();
            // In a trial run no row is changed, but the output still lists the nodes that would
            // apply.
            agent.TrialRun = true;

            string processed = Activate(agent, Updates, data);

            Assert.Equal("Calgary", customer.Rows[0]["City"]);
            Assert.Equal("", customer.Rows[1]["Region"]);
            Assert.Contains("<UpdateRow Select=\"Id = 1\">", processed);
            Assert.Contains("SuccessValue=\"yes\"", processed);
            // The node that would not apply is still left out of the output.
            Assert.DoesNotContain("Nowhere", processed);
        }

        [Fact]
        public void InsertsRowPerNode()
        {
            DataTable customer = Customers();

            // Here DataTableName "Data" points straight at a DataTable stored under "Data".
            string processed = Activate(new InsertRowsFromXmlAgent(),
                "<InsertRows DataTableName=\"Data\">" +
                "<InsertRow><Id>3</Id><City>Halifax</City></InsertRow>" +
                "<ConditionalInsertRow " + Conditions + " SuccessValue=\"yes\"><Id>4</Id></ConditionalInsertRow>" +
                "<ConditionalInsertRow " + Conditions + " SuccessValue=\"no\"><Id>5</Id></ConditionalInsertRow>" +
                "</InsertRows>", customer);

            // Rows 3 and 4 are added and row 5 is skipped, because "yes" does not equal "no",
            // giving 2 + 2 = 4 rows.
            Assert.Equal(4, customer.Rows.Count);
            Assert.Equal("Halifax", customer.Rows[2]["City"]);
            Assert.Equal(4, customer.Rows[3]["Id"]);
            Assert.Contains("<Id>4</Id>", processed);
        }

        [Fact]
        public void RefusesIncompleteNodes()
        {
            // UpdateRows without a DataSetName is expected to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => Activate(new UpdateRowsFromXmlAgent(), "<UpdateRows><UpdateRow /></UpdateRows>", null));
            // A ConditionalInsertRow without ReturnParam and SuccessValue is expected to throw
            // XmlException.
            Assert.Throws<XmlException>(() => Activate(new InsertRowsFromXmlAgent(),
                "<InsertRows DataTableName=\"Data\"><ConditionalInsertRow Service=\"Rules\" Command=\"Answer\" /></InsertRows>", Customers()));
        }
    }
}
