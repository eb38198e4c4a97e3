/*
 * Tests that ServiceCallerAgent and ConditionalServiceCallerAgent run a command registered through
 * TestService against the caller's working set and hand values back to it. The service, command,
 * input names and return names come either from the agent's own properties or, through the
 * WorkingSet*Key properties, from working-set entries that are read again at each activation.
 * Return names are expected to be appended to the "OutputParameterNames" collection unless
 * ExportReturnParams is false.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Sage.AOF;
using Xunit;

namespace Sage.Business.Shared.Tests
{
    public class ServiceCallerAgentTests
    {
        [Fact]
        public void CallsStaticServiceAndHandsReturnsOn()
        {
            // Total multiplies Count, copied from the caller's working set, by Price, which
            // reaches the command only as a fixed InputParams value, so the expected result is 2 ×
            // 3 = 6.
            TestService.Register("Pricing").On("Total",
                ws => ws.SetValue("Total", (int)ws.GetValue("Count") * (int)ws.GetValue("Price")));
            StringCollection outputParameterNames = new StringCollection();
            WorkingSet workingSet = new WorkingSet();
            workingSet.SetValue("Count", 2);
            // The agent is expected to append each exported return name to this collection.
            workingSet.SetValue("OutputParameterNames", outputParameterNames);
            ServiceCallerAgent agent = new ServiceCallerAgent();
            agent.Service = "Pricing";
            agent.Command = "Total";
            agent.InputParamNames.Add("Count");
            agent.InputParams["Price"] = 3;
            agent.ReturnParams.Add("Total");

            agent.Activate(workingSet);

            Assert.Equal(6, workingSet.GetValue("Total"));
            // Exactly one name is exported, because only one return parameter was listed.
            Assert.Equal("Total", Assert.Single(outputParameterNames));
        }

        [Fact]
        public void CallsServiceNamedInWorkingSet()
        {
            List<object> received = new List<object>();
            TestService.Register("Names")
                .On("Echo", ws => ws.SetValue("Echo", ws.GetValue("Text")))
                .On("Log", ws => received.Add(ws.GetValue("Text")));
            StringCollection outputParameterNames = new StringCollection();
            WorkingSet workingSet = new WorkingSet();
            workingSet.SetValue("Service", "Names");
            workingSet.SetValue("Command", "Echo");
            // "Absent" names no entry in the working set, yet the call is still expected to run.
            workingSet.SetValue("Inputs", new[] { "Text", "Absent" });
            workingSet.SetValue("Returns", new[] { "Echo" });
            workingSet.SetValue("Text", "hi");
            workingSet.SetValue("OutputParameterNames", outputParameterNames);
            ServiceCallerAgent agent = new ServiceCallerAgent();
            agent.WorkingSetServiceKey = "Service";
            agent.WorkingSetCommandKey = "Command";
            agent.WorkingSetInputParamsKey = "Inputs";
            agent.WorkingSetReturnParamsKey = "Returns";
            // With export turned off, Echo still comes back but no name is added to
            // OutputParameterNames.
            agent.ExportReturnParams = false;

            agent.Activate(workingSet);
            Assert.Equal("hi", workingSet.GetValue("Echo"));
            Assert.Empty(outputParameterNames);

            // The same agent is reused: because the command is read from the working set at each
            // activation, changing this entry switches the next call to Log.
            workingSet.SetValue("Command", "Log");
            // With no Returns entry, the call is expected to run and return nothing.
            workingSet.RemoveValue("Returns");
            agent.Activate(workingSet);
            // Log receives Text once, and only from the second activation.
            Assert.Equal(new object[] { "hi" }, received);
        }

        [Fact]
        public void BranchesOnConditionalReturn()
        {
            List<string> calls = new List<string>();
            TestService.Register("Approval")
                .On("Check", ws => ws.SetValue("Status", ws.GetValue("Wanted")))
                .On("Approve", ws => calls.Add("approve"))
                .On("Reject", ws => calls.Add("reject"));
            ConditionalServiceCallerAgent agent = new ConditionalServiceCallerAgent();
            agent.Service = "Approval";
            agent.Command = "Check";
            agent.InputParamNames.Add("Wanted");
            // Check copies Wanted into Status, and that value is compared with
            // ConditionSuccessValue to choose a branch.
            agent.ConditionalReturnParamName = "Status";
            agent.ConditionSuccessValue = "ok";

            WorkingSet workingSet = new WorkingSet();
            workingSet.SetValue("Wanted", "bad");
            agent.Activate(workingSet);
            workingSet.SetValue("Wanted", "ok");
            agent.Activate(workingSet);
            // While OnSuccess and OnFailure have no service or command, neither outcome runs
            // anything.
            Assert.Empty(calls);

            agent.OnSuccess.Service = "Approval";
            agent.OnSuccess.Command = "Approve";
            agent.OnFailure.Service = "Approval";
            agent.OnFailure.Command = "Reject";
            workingSet.SetValue("Wanted", "bad");
            agent.Activate(workingSet);
            // "OK" differs from "ok" only in case, and the expected calls show it still selects
            // OnSuccess.
            workingSet.SetValue("Wanted", "OK");
            agent.Activate(workingSet);
            Assert.Equal(new[] { "reject", "approve" }, calls);
        }
    }
}
