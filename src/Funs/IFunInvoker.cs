/*
 * Runs one phase of the fun a descriptor names, inside a flow execution context. Setup yields a
 * setup record, with an optional signal value; execute and resume yield a fun result, and resume
 * requires a signal.
 */
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Flows;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Funs;

public interface IFunInvoker
{
    Task<FunSetupRecord> InvokeSetupAsync(FlowExecutionContext wfCtx, FunDescriptor descriptor, JToken? signalValue = null);

    Task<IFunResult> InvokeExecuteAsync(FlowExecutionContext wfCtx, FunDescriptor descriptor);

    Task<IFunResult> InvokeResumeAsync(FlowExecutionContext wfCtx, FunDescriptor descriptor, JToken signalValue);
}
