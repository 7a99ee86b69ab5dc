/*
 * Whether a fun is run from the start or resumed.
 */
namespace Brabevik.FunFlows.Funs;

public enum FunInvocationBehavior
{
    Execute,
    Resume,
}
