namespace Brabevik.FunFlows.Funs;

/// <summary>
/// 执行活动时返回的步骤参数
/// </summary>
public record FunSetupRecord(FunExecutionContext FunExecutionContext, IFun Fun);
