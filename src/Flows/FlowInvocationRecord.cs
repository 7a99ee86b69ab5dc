using Brabevik.FunFlows.Definitions;

namespace Brabevik.FunFlows.Flows;

/// <summary>
/// 表示了流程执行的一次调用结果。
/// </summary>
public record FlowInvocationRecord(FlowDefinition Definition, FlowInstance Instance, IFlowRunningStage Stage);
