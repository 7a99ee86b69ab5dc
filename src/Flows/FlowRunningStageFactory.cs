namespace Brabevik.FunFlows.Flows;

/// <summary>
/// 表示了流程的当前执行阶段
/// </summary>
public static class FlowRunningStageFactory {
    /// <summary>
    /// 流程进入阻塞状态
    /// </summary>
    /// <returns></returns>
    public static IFlowRunningStage SelfBlocked() {
        // Each call returns a new stage object that carries no data.
        return new IFlowRunningStage.SelfBlockedRunningStage();
    }

    /// <summary>
    /// <para>当前流程正在执行子流程。这通常意味着当前流程的调度者是一个控制结构活动，它需要在同一个时间段执行多个流程，因此会触发子流程的执行。</para>
    /// <para>
    /// 该阶段下需要指定子流程Id
    /// </para>
    /// </summary>
    /// <param name="subInstanceId"></param>
    /// <returns></returns>
    public static IFlowRunningStage SubCalling(string subInstanceId) => new IFlowRunningStage.SubCallingStage(subInstanceId);

    /// <summary>
    /// Each call returns a new stage object that carries no data.
    /// </summary>
    public static IFlowRunningStage Succeeded() {
        return new IFlowRunningStage.SucceededStage();
    }
}
