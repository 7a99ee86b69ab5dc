/*
 * Runs a flow instance step by step. Begin, Resume and Signal each give RunAsync a start action
 * (push the entry point, do nothing, or resume the signalled step); RunAsync then takes pending
 * steps through the fun invoker, turns each result into new pendings or blockings, and ends with a
 * SubCalling, SelfBlocked or Succeeded stage. The caller passes each returned record to
 * HandleInvocationRecordAsync, which begins a child or resumes a parent, so a tree of instances
 * advances one record at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Funs;
using Brabevik.FunFlows.Storages;
using Microsoft.FSharp.Core;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Flows;

/// <summary>
/// 驱动流程实例执行：依次执行待执行活动，直到流程阻塞、进入子调用或结束
/// </summary>
public class FlowInvoker : IFlowInvoker
{
    private readonly IFunInvoker funInvoker;
    private readonly IFunResolver funResolver;

    public FlowInvoker(IFunInvoker funInvoker, IFunResolver funResolver)
    {
        this.funInvoker = funInvoker;
        this.funResolver = funResolver;
    }

    public Task<FSharpResult<FlowInvocationRecord, IFlowRunError>> BeginCoreAsync(IServiceProvider sp, IFlowInstanceRepo storage, FlowDefinition definition, FlowInstance instance)
        => RunAsync(sp, storage, definition, instance, ctx =>
        {
            instance.ExecutionStatus = FlowStatus.Started;
            instance.PushPending(definition.GetEntryPoint(), false);
            return Task.CompletedTask;
        });

    /// <summary>
    /// Starts nothing new: only pendings already on the instance run, so an instance with none,
    /// begun or not, just ends Succeeded.
    /// </summary>
    public Task<FSharpResult<FlowInvocationRecord, IFlowRunError>> ResumeCoreAsync(IServiceProvider sp, IFlowInstanceRepo storage, FlowDefinition definition, FlowInstance instance)
        => RunAsync(sp, storage, definition, instance, ctx => Task.CompletedTask);

    /// <summary>
    /// With no single step waiting for the signal, the instance is left as it is.
    /// </summary>
    public async Task<FSharpResult<FlowInvocationRecord, IFlowRunError>> SignalCoreAsync(IServiceProvider sp, IFlowInstanceRepo storage, FlowDefinition definition, FlowInstance instance, string signalName, JToken signalValue)
    {
        FunDescriptor descriptor;
        try
        {
            // The check runs outside RunAsync, so a signal no step waits for returns an error
            // without saving or changing the instance; an exception from IsWaitForSignal is
            // reported the same way.
            if (!instance.IsWaitForSignal(signalName, definition, out descriptor))
            {
                throw new Exception($"没有Fun在等待信号({signalName})");
            }
        }
        catch (Exception ex)
        {
            return FSharpResult<FlowInvocationRecord, IFlowRunError>.NewError(new FlowRunError(instance.Id, ex.Message));
        }
        return await RunAsync(sp, storage, definition, instance, async ctx =>
        {
            instance.RemoveBlocking(descriptor);
            ApplyResult(definition, instance, descriptor, await funInvoker.InvokeResumeAsync(ctx, descriptor, signalValue));
        });
    }

    /// <summary>
    /// SubCalling begins the child if it has not begun; Succeeded of a child resumes its parent.
    /// </summary>
    public async Task<FSharpResult<IEnumerable<FlowInvocationRecord>, IFlowRunError>> HandleInvocationRecordAsync(IServiceProvider sp, FlowInvocationRecord record)
    {
        var instances = (IFlowInstanceRepo)sp.GetService(typeof(IFlowInstanceRepo))!;
        var definitions = (IFlowDefinitionRepo)sp.GetService(typeof(IFlowDefinitionRepo))!;
        FSharpResult<FlowInvocationRecord, IFlowRunError> result;
        switch (record.Stage)
        {
            case IFlowRunningStage.SubCallingStage subCalling:
                var child = await instances.GetByIdAsync(subCalling.SubInstanceId);
                // A child that has already begun is left alone, so handling the same SubCalling
                // record twice does not begin it twice.
                if (child.ExecutionStatus != FlowStatus.None)
                {
                    return FSharpResult<IEnumerable<FlowInvocationRecord>, IFlowRunError>.NewOk(Array.Empty<FlowInvocationRecord>());
                }
                result = await BeginCoreAsync(sp, instances, await definitions.GetByIdAsync(child.DefinitionId), child);
                break;
            case IFlowRunningStage.SucceededStage when record.Instance.HasParent():
                var parent = await instances.GetByIdAsync(record.Instance.ParentId);
                // After this child is removed the parent resumes: if other children remain,
                // RunAsync runs nothing and reports SubCalling for the next one; otherwise the
                // parent's pendings run.
                parent.RemoveSubCalling(record.Instance.Id);
                result = await ResumeCoreAsync(sp, instances, await definitions.GetByIdAsync(parent.DefinitionId), parent);
                break;
            // A Succeeded root, SelfBlocked and any other stage give no further records; this is
            // where a chain of records ends.
            default:
                return FSharpResult<IEnumerable<FlowInvocationRecord>, IFlowRunError>.NewOk(Array.Empty<FlowInvocationRecord>());
        }
        return result.IsOk
            ? FSharpResult<IEnumerable<FlowInvocationRecord>, IFlowRunError>.NewOk(new[] { result.ResultValue })
            : FSharpResult<IEnumerable<FlowInvocationRecord>, IFlowRunError>.NewError(result.ErrorValue);
    }

    public async Task ResetupBlockedAsync(IServiceProvider sp, FlowDefinition definition, FlowInstance instance)
    {
        var ctx = new FlowExecutionContext(sp, funResolver, definition, instance);
        // Only resolution, input binding and SetUpAsync run for each blocked step; nothing
        // executes, and blockings and status stay as they are. A blocking without a stored
        // descriptor is looked up in the definition by its key.
        foreach (var blocked in instance.Blockings)
        {
            await funInvoker.InvokeSetupAsync(ctx, blocked.Value.Descriptor ?? GetTarget(definition, blocked.Key));
        }
    }

    /// <summary>
    /// Runs start, then the pendings, and saves the instance; an exception faults the instance.
    /// </summary>
    private async Task<FSharpResult<FlowInvocationRecord, IFlowRunError>> RunAsync(IServiceProvider sp, IFlowInstanceRepo storage, FlowDefinition definition, FlowInstance instance, Func<FlowExecutionContext, Task> start)
    {
        var ctx = new FlowExecutionContext(sp, funResolver, definition, instance);
        try
        {
            await start(ctx);
            // Stops as soon as any sub-call exists, even with pendings left; those wait for the
            // resume that follows the children.
            while (!instance.HasSubCallings() && instance.HasPendings())
            {
                var descriptor = instance.PeekPending(definition);
                // Removed before it runs, so a Recur result can push the same step back.
                instance.RemovePending(descriptor);
                ApplyResult(definition, instance, descriptor, await funInvoker.InvokeExecuteAsync(ctx, descriptor));
            }

            IFlowRunningStage stage;
            // Sub-calls come before blockings: an instance with both is reported as SubCalling,
            // and the stage names only the sub-call PeekSubCalling gives.
            if (instance.HasSubCallings())
            {
                instance.ExecutionStatus = FlowStatus.Blocked;
                stage = FlowRunningStageFactory.SubCalling(instance.PeekSubCalling());
            }
            else if (instance.HasBlockings())
            {
                instance.ExecutionStatus = FlowStatus.Blocked;
                stage = FlowRunningStageFactory.SelfBlocked();
            }
            else
            {
                instance.ExecutionStatus = FlowStatus.Succeeded;
                instance.SucceededAt = DateTimeOffset.Now.ToOffset(TimeSpan.Zero);
                stage = FlowRunningStageFactory.Succeeded();
            }
            await storage.UpdateInstanceAsync(instance);
            return FSharpResult<FlowInvocationRecord, IFlowRunError>.NewOk(new FlowInvocationRecord(definition, instance, stage));
        }
        catch (Exception ex)
        {
            // Reached by a failure in the start action, a step, a target lookup or the save, e.g.
            // a kind the mapper lacks or a Goto to an unknown id; the message goes onto the saved
            // instance and into the error result.
            instance.ExecutionStatus = FlowStatus.Faulted;
            instance.ExceptionMsg = ex.Message;
            instance.FailedAt = DateTimeOffset.Now.ToOffset(TimeSpan.Zero);
            await storage.UpdateInstanceAsync(instance);
            return FSharpResult<FlowInvocationRecord, IFlowRunError>.NewError(new FlowRunError(instance.Id, ex.Message));
        }
    }

    private static void ApplyResult(FlowDefinition definition, FlowInstance instance, FunDescriptor descriptor, IFunResult result)
    {
        switch (result)
        {
            case IFunResult.NextResult next:
                // Takes every transition out of this step whose condition is AUTO_NEXT or equals
                // the result's condition, so one Next can push several steps. With a→b on "yes"
                // and a→c automatic, Next("yes") pushes b and c, Next("no") only c, and a Next
                // that matches no transition ends that branch.
                var targets = definition.Trans
                    .Where(t => t.SourceId == descriptor.FunIdentifier && (t.Condition == Transition.AUTO_NEXT || t.Condition == next.Condition))
                    .Select(t => GetTarget(definition, t.TargetId));
                instance.PushPendings(targets, false);
                break;
            case IFunResult.SuspendResult suspend:
                instance.BlockFun(descriptor, suspend.SignalName, false);
                break;
            case IFunResult.RecurResult:
                // Pushes the same step again, so the loop runs it once more; a step that returns
                // Recur every time keeps the loop going.
                instance.PushPending(descriptor, false);
                break;
            case IFunResult.GotoResult go:
                // Goes straight to the target, bypassing the transitions; an unknown id throws
                // from GetTarget and faults the run.
                instance.PushPending(GetTarget(definition, go.TargetId), false);
                break;
        }
    }

    private static FunDescriptor GetTarget(FlowDefinition definition, string funId)
        => definition.GetFunDescriptor(funId) ?? throw new Exception($"流程定义中无id={funId}的Fun！");
}
