/*
 * Tests the ProcessXmlDataUpdates commands of SharedBusinessCommands against a ShopData service
 * whose Load hands out the test's shop data set and whose Save checks that the same instance comes
 * back, counting both calls. Each UpdateRows or InsertRows node carries its own GetCommand and
 * UpdateCommand, so three nodes mean three loads and three saves, while the trial-run command
 * applies nothing and calls neither. xUnit builds a new instance for each test, so the constructor
 * gives every test fresh rows and zeroed counters.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Xml;
using Sage.AOF;
using Sage.Business.AOF;
using Xunit;

namespace Sage.Business.Shared.Tests
{
    /// <summary>
    /// The only tests that use the services SharedBusinessCommands and ShopData.
    /// </summary>
    public class XmlDataUpdatesTests
    {
        /// <summary>
        /// GetCommand brings the loaded data set in as Shop; UpdateCommand passes DataSetName
        /// "Shop" together with the Shop value, so Save can read the name and then look up that
        /// entry.
        /// </summary>
        private const string Commands =
            "<GetCommand Service=\"ShopData\" Command=\"Load\"><ReturnParam Name=\"Shop\" /></GetCommand>" +
            "<UpdateCommand Service=\"ShopData\" Command=\"Save\"><InputParam Name=\"DataSetName\" Value=\"Shop\" /><InputParam Name=\"Shop\" /></UpdateCommand>";

        private const string Updates =
            "<Updates>" +
            "<UpdateRows DataSetName=\"Shop\">" + Commands + "<UpdateRow Select=\"Id = 1\"><City>Regina</City></UpdateRow></UpdateRows>" +
            "<UpdateRows DataSetName=\"Shop\">" + Commands + "<UpdateRow Select=\"Id = 2\"><City>Victoria</City></UpdateRow></UpdateRows>" +
            "<InsertRows DataSetName=\"Shop\">" + Commands + "<InsertRow><Id>3</Id><City>Halifax</City></InsertRow></InsertRows>" +
            "</Updates>";

        private readonly DataSet shop = new DataSet("Shop");
        private int loads;
        private int saves;

        public XmlDataUpdatesTests()
        {
            DataTable customer = this.shop.Tables.Add("Customer");
            customer.Columns.Add("Id", typeof(int));
            customer.Columns.Add("City");
            customer.Rows.Add(1, "Calgary");
            customer.Rows.Add(2, "Toronto");
            EntityService.GetDefaultConnection(null).Register("SharedBusinessCommands", new SharedAgentFactory());
            TestService.Register("ShopData")
                .On("Load", ws => { this.loads++; ws.SetValue("Shop", this.shop); })
                .On("Save", ws => { Assert.Same(this.shop, ws.GetValue((string)ws.GetValue("DataSetName"))); this.saves++; });
        }

        /// <summary>
        /// A null node leaves XmlDataUpdatesNode out of the inputs entirely, and the
        /// XmlNodesProcessed output is returned as a string.
        /// </summary>
        private static string Process(string command, XmlNode node)
        {
            Hashtable inputs = new Hashtable();
            if (node != null)
            {
                inputs.Add("XmlDataUpdatesNode", node);
            }
            Hashtable outputs = new EntityService(EntityService.GetDefaultConnection(null))
                .ExecuteAndReturn("SharedBusinessCommands:" + command, inputs, new[] { "XmlNodesProcessed" });
            return (string)outputs["XmlNodesProcessed"];
        }

        private static XmlDocument Document(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        [Fact]
        public void ProcessesUpdateAndInsertNodes()
        {
            // The whole document is passed here, while the trial run passes its DocumentElement,
            // and both forms are accepted.
            string processed = Process("ProcessXmlDataUpdates", Document(Updates));

            DataRowCollection rows = this.shop.Tables[0].Rows;
            Assert.Equal(new object[] { "Regina", "Victoria", "Halifax" }, new[] { rows[0]["City"], rows[1]["City"], rows[2]["City"] });
            Assert.Equal(3, this.loads);
            Assert.Equal(3, this.saves);
            // The processed output lists the row nodes in order inside NodesProcessed, without
            // their command nodes.
            Assert.Equal(
                "<NodesProcessed><UpdateRow Select=\"Id = 1\"><City>Regina</City></UpdateRow>" +
                "<UpdateRow Select=\"Id = 2\"><City>Victoria</City></UpdateRow>" +
                "<InsertRow><Id>3</Id><City>Halifax</City></InsertRow></NodesProcessed>",
                processed);
        }

        [Fact]
        public void TrialRunChangesAndSavesNothing()
        {
            string processed = Process("ProcessXmlDataUpdates_TrialRun", Document(Updates).DocumentElement);

            // Still two rows: the insert from the trial run is not added.
            Assert.Equal(2, this.shop.Tables[0].Rows.Count);
            Assert.Equal("Calgary", this.shop.Tables[0].Rows[0]["City"]);
            Assert.Equal(0, this.loads + this.saves);
            // Even though nothing changes, the processed output still lists the update and insert
            // nodes.
            Assert.Contains("<City>Victoria</City>", processed);
            Assert.Contains("<InsertRow>", processed);
        }

        [Fact]
        public void RefusesMissingCommandOrNode()
        {
            // This node has no GetCommand or UpdateCommand and its UpdateRow has no Select, and
            // the command is expected to throw XmlException.
            Assert.Throws<XmlException>(() => Process("ProcessXmlDataUpdates",
                Document("<Updates><UpdateRows DataSetName=\"Shop\"><UpdateRow /></UpdateRows></Updates>")));
            // A missing XmlDataUpdatesNode input gives ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Process("ProcessXmlDataUpdates", null));
            // Neither failure gets as far as loading.
            Assert.Equal(0, this.loads);
        }

        [Fact]
        public void ServiceRefusesWithoutLicence()
        {
            // XmlDataUpdatesService is registered under its own name only for this test.
            EntityService.GetDefaultConnection(null).Register("XmlDataUpdates", new XmlDataUpdatesService());

            Assert.Throws<LicenseException>(() => new EntityService(EntityService.GetDefaultConnection(null))
                .Execute("XmlDataUpdates:ProcessXmlDataUpdates", new Hashtable { { "XmlDataUpdatesNode", Document(Updates) } }));
            // The licence refusal comes before any load.
            Assert.Equal(0, this.loads);
        }
    }
}
