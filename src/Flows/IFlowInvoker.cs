/*
 * Drives a flow instance through the runtime. Begin, resume and signal each return an F# Result
 * that holds either an invocation record or an error naming the instance.
 * HandleInvocationRecordAsync turns one record into further records, and each call gets its
 * services from the provider passed in.
 */
using System;
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Storages;
using Microsoft.FSharp.Core;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Flows;

public interface IFlowInvoker
{
    Task<FSharpResult<FlowInvocationRecord, IFlowRunError>> BeginCoreAsync(IServiceProvider sp, IFlowInstanceRepo storage, FlowDefinition definition, FlowInstance instance);

    Task<FSharpResult<FlowInvocationRecord, IFlowRunError>> ResumeCoreAsync(IServiceProvider sp, IFlowInstanceRepo storage, FlowDefinition definition, FlowInstance instance);

    /// <summary>
    /// The signal carries a named JSON value into the instance.
    /// </summary>
    Task<FSharpResult<FlowInvocationRecord, IFlowRunError>> SignalCoreAsync(IServiceProvider sp, IFlowInstanceRepo storage, FlowDefinition definition, FlowInstance instance, string signalName, JToken signalValue);

    Task<FSharpResult<System.Collections.Generic.IEnumerable<FlowInvocationRecord>, IFlowRunError>> HandleInvocationRecordAsync(IServiceProvider sp, FlowInvocationRecord record);

    Task ResetupBlockedAsync(IServiceProvider sp, FlowDefinition definition, FlowInstance instance);
}

public interface IFlowRunError
{
    string InstanceId { get; }
}
