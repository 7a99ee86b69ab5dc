/*
 * Contract for a flow step. Setup, execute and resume each take the execution context, and the
 * last two return an IFunResult. The descriptor setter is marked obsolete because the runtime
 * assigns it.
 */
using System;
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;

namespace Brabevik.FunFlows.Funs;

public interface IFun
{
    FunDescriptor Descriptor { get; [Obsolete("This property setter is managed by the runtime and should not be set manually.")] set; }

    Task SetUpAsync(FunExecutionContext context);

    Task<IFunResult> ExecuteAsync(FunExecutionContext context);

    Task<IFunResult> ResumeAsync(FunExecutionContext context);
}
