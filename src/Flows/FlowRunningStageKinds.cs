/*
 * The kinds of running stage; IFlowRunningStage has one record per kind.
 */
namespace Brabevik.FunFlows.Flows;

public enum FlowRunningStageKinds
{
    SelfBlocked,
    SubCalling,
    Succeeded
}
