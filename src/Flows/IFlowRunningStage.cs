/*
 * Stage records, one for each FlowRunningStageKinds member, and each fixes its own Kind. Only the
 * sub-calling stage carries data: the id of the sub-instance.
 */
namespace Brabevik.FunFlows.Flows;

public interface IFlowRunningStage
{
    FlowRunningStageKinds Kind { get; }

    public record SelfBlockedRunningStage : IFlowRunningStage
    {
        public FlowRunningStageKinds Kind => FlowRunningStageKinds.SelfBlocked;
    }

    public record SubCallingStage(string SubInstanceId) : IFlowRunningStage
    {
        public FlowRunningStageKinds Kind => FlowRunningStageKinds.SubCalling;
    }

    public record SucceededStage : IFlowRunningStage
    {
        public FlowRunningStageKinds Kind => FlowRunningStageKinds.Succeeded;
    }
}
