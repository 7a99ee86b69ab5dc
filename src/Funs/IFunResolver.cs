/*
 * Produces a fun for a descriptor, or possibly null when none is produced.
 */
using Brabevik.FunFlows.Definitions;

namespace Brabevik.FunFlows.Funs;

public interface IFunResolver
{
    IFun? ResolveFun(FunExecutionContext ctx, FunDescriptor descriptor);
}
