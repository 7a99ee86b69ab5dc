/*
 * Commands bound to a fun: input commands act on the destination fun's context, output commands on
 * the flow instance.
 */
using System.Threading.Tasks;
using Brabevik.FunFlows.Flows;
using Brabevik.FunFlows.Funs;

namespace Brabevik.FunFlows.Definitions;

public interface ICmdBindFunInput
{
    string CmdKind { get; }

    Task ApplyAsync(IFun DstFun, FunExecutionContext ctx);
}

public interface ICmdBindOutput
{
    string CmdKind { get; }

    Task ApplyAsync(IFun fun, FlowInstance instance);
}
