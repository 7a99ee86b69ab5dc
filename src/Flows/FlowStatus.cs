/*
 * Lifecycle states of a flow instance, with explicit numeric values fixed per member.
 */
namespace Brabevik.FunFlows.Flows;

public enum FlowStatus
{
    None = 0,
    Started = 1,
    Blocked = 2,
    Succeeded = 8,
    Faulted = 9,
}
