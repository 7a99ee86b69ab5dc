/*
 * A directed edge between two funs by id, followed under a condition string.
 */
namespace Brabevik.FunFlows.Definitions;

public record Transition(string SourceId, string Condition, string TargetId)
{
    public const string AUTO_NEXT = "__AUTO_NEXT__";
}
