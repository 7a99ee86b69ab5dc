/*
 * Invokes one step: it resolves a fun for the descriptor, applies the input bindings in order,
 * calls SetUpAsync, then Execute or Resume, and last applies the output bindings to the instance.
 * Setup runs before every execute or resume, and ResetupBlockedAsync calls it on its own.
 */
using System;
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Flows;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Funs;

/// <summary>
/// 准备并调用活动：解析、输入绑定、SetUp，执行或恢复后再做输出绑定
/// </summary>
public class FunInvoker : IFunInvoker
{
    public async Task<FunSetupRecord> InvokeSetupAsync(FlowExecutionContext wfCtx, FunDescriptor descriptor, JToken? signalValue = null)
    {
        var ctx = new FunExecutionContext(wfCtx, signalValue!);
        // An unmapped kind throws here with the kind in the message, which the flow invoker turns
        // into a fault.
        var fun = wfCtx.FunResolver.ResolveFun(ctx, descriptor) ?? throw new Exception($"无法解析FunKind={descriptor.FunKind}的Fun");
        foreach (var cmd in descriptor.BindInputCmds)
        {
            await cmd.ApplyAsync(fun, ctx);
        }
        await fun.SetUpAsync(ctx);
        return new FunSetupRecord(ctx, fun);
    }

    public Task<IFunResult> InvokeExecuteAsync(FlowExecutionContext wfCtx, FunDescriptor descriptor)
        => InvokeAsync(wfCtx, descriptor, null, FunInvocationBehavior.Execute);

    public Task<IFunResult> InvokeResumeAsync(FlowExecutionContext wfCtx, FunDescriptor descriptor, JToken signalValue)
        => InvokeAsync(wfCtx, descriptor, signalValue, FunInvocationBehavior.Resume);

    private async Task<IFunResult> InvokeAsync(FlowExecutionContext wfCtx, FunDescriptor descriptor, JToken? signalValue, FunInvocationBehavior behavior)
    {
        var (ctx, fun) = await InvokeSetupAsync(wfCtx, descriptor, signalValue);
        var result = behavior == FunInvocationBehavior.Execute ? await fun.ExecuteAsync(ctx) : await fun.ResumeAsync(ctx);
        // Output bindings run only after the body returns, and not at all if it throws.
        foreach (var cmd in descriptor.BindOutputCmds)
        {
            await cmd.ApplyAsync(fun, wfCtx.Instance);
        }
        return result;
    }
}
