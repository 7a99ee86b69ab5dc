namespace Brabevik.FunFlows.Flows;

/// <summary>
/// 流程执行失败时的错误信息
/// </summary>
public record FlowRunError(string InstanceId, string Message) : IFlowRunError;
