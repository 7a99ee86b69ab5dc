namespace Brabevik.FunFlows.Funs;

/// <summary>
/// 创建活动的执行结果
/// </summary>
public static class FunResultFactory {
    /// <summary>
    /// 进入下一步：沿自动转移及条件等于condition的转移前进
    /// </summary>
    public static IFunResult Next(string? condition = null) => new IFunResult.NextResult(condition);

    /// <summary>
    /// 阻塞当前活动，直到收到名为signalName的信号
    /// </summary>
    public static IFunResult Suspend(string signalName) => new IFunResult.SuspendResult(signalName);

    /// <summary>
    /// 再次执行当前活动
    /// </summary>
    public static IFunResult Recur() => new IFunResult.RecurResult();

    /// <summary>
    /// 跳转到指定活动
    /// </summary>
    public static IFunResult Goto(string targetId) => new IFunResult.GotoResult(targetId);
}
