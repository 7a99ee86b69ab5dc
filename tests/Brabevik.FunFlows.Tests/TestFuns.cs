/*
 * Test funs built on StepFun, which records in its own step results how often it was set up and
 * run, then continues with Next(Condition). Subclasses replace only Decide, so they recur,
 * suspend, throw or spawn sub-flows after the run is counted. The two cmd records bind a condition
 * into a StepFun before it runs and copy it back into the instance afterwards.
 */
using System;
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Flows;
using Brabevik.FunFlows.Funs;
using Brabevik.FunFlows.Storages;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Tests;

/// <summary>
/// Counts its setups and runs in its step results, then goes on with Next(Condition).
/// </summary>
public class StepFun : FunBase
{
    public string? Condition { get; set; }

    public override Task SetUpAsync(FunExecutionContext context)
    {
        Count(context, "setups");
        return Task.CompletedTask;
    }

    public override Task<IFunResult> ExecuteAsync(FunExecutionContext context) => Decide(context, Count(context, "runs"));

    public override Task<IFunResult> ResumeAsync(FunExecutionContext context)
    {
        // On resume, the received signal value is kept as a step result and the flow continues
        // with Next(Condition) without going through Decide.
        context.Instance.SetStepResult(Identifier, "signal", context.SignalValue);
        return Task.FromResult(FunResultFactory.Next(Condition));
    }

    protected virtual Task<IFunResult> Decide(FunExecutionContext context, int runs) => Task.FromResult(FunResultFactory.Next(Condition));

    private int Count(FunExecutionContext context, string key)
    {
        // A missing entry counts as 0, so the first call stores 1. The count lives in the
        // instance, so it survives across runs.
        var count = (context.Instance.GetStepResult(Identifier, key)?.Value<int>() ?? 0) + 1;
        context.Instance.SetStepResult(Identifier, key, count);
        return count;
    }
}

public class LoopFun : StepFun
{
    /// <summary>
    /// On the first run, runs is 1, so the fun recurs. On the second run, runs is 2, so it jumps to
    /// "end".
    /// </summary>
    protected override Task<IFunResult> Decide(FunExecutionContext context, int runs)
        => Task.FromResult(runs < 2 ? FunResultFactory.Recur() : FunResultFactory.Goto("end"));
}

public class WaitFun : StepFun
{
    protected override Task<IFunResult> Decide(FunExecutionContext context, int runs) => Task.FromResult(FunResultFactory.Suspend("go"));
}

public class ThrowFun : StepFun
{
    /// <summary>
    /// The exception is raised after this run has already been counted in the step results.
    /// </summary>
    protected override Task<IFunResult> Decide(FunExecutionContext context, int runs) => throw new InvalidOperationException("boom");
}

/// <summary>
/// Starts two instances of the "child" definition as sub-flows of its own instance.
/// </summary>
public class SpawnFun : StepFun
{
    private readonly IFlowFactory factory;
    private readonly IFlowInstanceRepo instances;
    private readonly IFlowDefinitionRepo definitions;

    public SpawnFun(IFlowFactory factory, IFlowInstanceRepo instances, IFlowDefinitionRepo definitions)
    {
        this.factory = factory;
        this.instances = instances;
        this.definitions = definitions;
    }

    protected override async Task<IFunResult> Decide(FunExecutionContext context, int runs)
    {
        var childDefinition = await definitions.GetByIdAsync("child");
        foreach (var n in new[] { 1, 2 })
        {
            // Child ids are the parent's id with -1 and -2 appended, and each child id is pushed
            // onto the parent's sub-callings.
            var child = await factory.CreateNewInstanceAsync(instances, childDefinition, $"{context.Instance.Id}-{n}", context.Instance.Id);
            context.Instance.PushSubCalling(child.Id);
        }
        return FunResultFactory.Next();
    }
}

public record SetCondition(string Value) : ICmdBindFunInput
{
    public string CmdKind => "condition";

    /// <summary>
    /// Only StepFun targets work here, because the cast throws for any other fun.
    /// </summary>
    public Task ApplyAsync(IFun DstFun, FunExecutionContext ctx)
    {
        ((StepFun)DstFun).Condition = Value;
        return Task.CompletedTask;
    }
}

public record WriteCondition : ICmdBindOutput
{
    public string CmdKind => "write";

    public Task ApplyAsync(IFun fun, FlowInstance instance)
    {
        instance.SetStepResult(fun.GetIdentifier(), "written", ((StepFun)fun).Condition);
        return Task.CompletedTask;
    }
}
