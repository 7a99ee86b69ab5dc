/*
 * Runs real flows through the invoker with the library's services and the in-memory repos,
 * checking stages, statuses, step results and faults. Each test defines its flow, stores the
 * definition where HandleInvocationRecordAsync looks it up, creates instance "i1", and drives it
 * with Begin, Signal, Resume or record handling. The asserts read back step results such as "runs"
 * and "setups" that the step funs leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brabevik.FunFlows.Builders;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Flows;
using Brabevik.FunFlows.Funs;
using Brabevik.FunFlows.Storages;
using Brabevik.FunFlows.Stubs;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Tests;

public class FlowInvokerTests
{
    /// <summary>
    /// xUnit builds a new class instance per test, so every test gets its own container and empty
    /// repos. SpawnFun is the only fun in the container; the resolver takes it from there and makes
    /// the others with Activator.
    /// </summary>
    private readonly IServiceProvider sp = new ServiceCollection()
        .AddSingleton<IFunKindMapper, FunKindMapper>()
        .AddSingleton<IFunResolver, FunResolver>()
        .AddSingleton<IFunInvoker, FunInvoker>()
        .AddSingleton<IFlowInvoker, FlowInvoker>()
        .AddSingleton<IFlowFactory, FlowFactory>()
        .AddSingleton<IFlowInstanceRepo, InMemoryFlowInstanceRepo>()
        .AddSingleton<IFlowDefinitionRepo, InMemoryFlowDefinitionRepo>()
        .AddTransient<SpawnFun>()
        .BuildServiceProvider();

    private IFlowInvoker Invoker => sp.GetRequiredService<IFlowInvoker>();
    private IFlowInstanceRepo Instances => sp.GetRequiredService<IFlowInstanceRepo>();

    private async Task<FlowDefinition> Define(string id, string entryId, Action<IFlowDefinitionConfiguration> configure)
    {
        var definition = await sp.GetRequiredService<IFlowFactory>().CreateNewDefinitionAsync(id, id, "1", "test");
        definition.EntryId = entryId;
        var configuration = new FlowDefinitionConfiguration(sp.GetRequiredService<IFunKindMapper>());
        configure(configuration);
        configuration.Apply(definition);
        // Stored so that HandleInvocationRecordAsync can load it by id for children and resumed
        // parents.
        await sp.GetRequiredService<IFlowDefinitionRepo>().AddDefinitionAsync(definition);
        return definition;
    }

    private Task<FlowInstance> Create(FlowDefinition definition, string id, string? parentId = null)
        => sp.GetRequiredService<IFlowFactory>().CreateNewInstanceAsync(Instances, definition, id, parentId!);

    private static JToken? Result(FlowInstance instance, string funId, string key) => instance.GetStepResult(funId, key);

    private Task<(FlowDefinition, FlowInstance)> WaitingFlow() => DefineAndCreate("signal", "wait", c => c
        .AddFun<WaitFun>("wait", "wait").When(Transition.AUTO_NEXT, "done").Origin()
        .AddFun<StepFun>("done", "step"));

    private async Task<(FlowDefinition, FlowInstance)> DefineAndCreate(string id, string entryId, Action<IFlowDefinitionConfiguration> configure)
    {
        var definition = await Define(id, entryId, configure);
        // The instance id is always "i1", so a test can create only one instance this way; the
        // in-memory repo's Add rejects a second.
        return (definition, await Create(definition, "i1"));
    }

    [Fact]
    public async Task Begin_runs_next_goto_and_recur_to_succeeded_with_bindings()
    {
        var (definition, instance) = await DefineAndCreate("flow", "start", c => c
            .AddFun<StepFun>("start", "step").WithInput(new SetCondition("left")).WithOutput(new WriteCondition())
                .When("left", "left").When("right", "right").Origin()
            .AddFun<StepFun>("left", "step").When(Transition.AUTO_NEXT, "loop").Origin()
            .AddFun<StepFun>("right", "step").When(Transition.AUTO_NEXT, "loop").Origin()
            .AddFun<LoopFun>("loop", "loop").When(Transition.AUTO_NEXT, "right").Origin()
            .AddFun<StepFun>("end", "step"));

        var result = await Invoker.BeginCoreAsync(sp, Instances, definition, instance);

        Assert.True(result.IsOk);
        Assert.Equal(FlowRunningStageKinds.Succeeded, result.ResultValue.Stage.Kind);
        Assert.Equal(FlowStatus.Succeeded, instance.ExecutionStatus);
        Assert.NotEqual(default, instance.SucceededAt);
        Assert.Equal("left", Result(instance, "start", "written"));
        // Traced from the asserts: left runs and right does not, so start's Next carried "left".
        // end has no incoming transition, and loop's AUTO_NEXT goes to right, which never runs; so
        // loop ran twice without a Next, its first result bringing it back and its second a Goto
        // to end.
        Assert.Equal(new int?[] { 1, 1, null, 2, 1 }, new[] { "start", "left", "right", "loop", "end" }.Select(id => Result(instance, id, "runs")?.Value<int>()));
    }

    [Fact]
    public async Task Signal_resumes_the_waiting_step_and_an_unawaited_signal_is_an_error()
    {
        var (definition, instance) = await WaitingFlow();

        var begun = await Invoker.BeginCoreAsync(sp, Instances, definition, instance);
        Assert.Equal(FlowRunningStageKinds.SelfBlocked, begun.ResultValue.Stage.Kind);
        Assert.Equal(FlowStatus.Blocked, instance.ExecutionStatus);

        // A signal no step waits for: an error naming the instance, and the instance stays
        // Blocked.
        var wrong = await Invoker.SignalCoreAsync(sp, Instances, definition, instance, "other", "x");
        Assert.Equal("i1", wrong.ErrorValue.InstanceId);
        Assert.Equal(FlowStatus.Blocked, instance.ExecutionStatus);

        // The string converts to a JToken implicitly; wait resumes with it, done runs next, and no
        // blocking is left.
        var signalled = await Invoker.SignalCoreAsync(sp, Instances, definition, instance, "go", "yes");
        Assert.Equal(FlowRunningStageKinds.Succeeded, signalled.ResultValue.Stage.Kind);
        Assert.Equal("yes", Result(instance, "wait", "signal"));
        Assert.Equal(1, Result(instance, "done", "runs"));
        Assert.False(instance.HasBlockings());
    }

    [Fact]
    public async Task Resume_runs_a_pending_pushed_on_a_saved_instance()
    {
        var (definition, created) = await DefineAndCreate("flow", "a", c => c
            .AddFun<StepFun>("a", "step").When(Transition.AUTO_NEXT, "b").Origin()
            .AddFun<StepFun>("b", "step"));
        var saved = await Instances.GetByIdAsync(created.Id);
        // The instance was created but never begun; this pushes b by hand on the object the repo
        // returned.
        saved.PushPending(definition.GetFunDescriptor("b")!, false);

        // Resume pushes no entry point, so a never runs and only b does.
        var result = await Invoker.ResumeCoreAsync(sp, Instances, definition, saved);

        Assert.Equal(FlowStatus.Succeeded, result.ResultValue.Instance.ExecutionStatus);
        Assert.Null(Result(saved, "a", "runs"));
        Assert.Equal(1, Result(saved, "b", "runs"));
    }

    [Fact]
    public async Task Sub_flows_run_and_then_the_parent_goes_on()
    {
        await Define("child", "c", c => c.AddFun<StepFun>("c", "step"));
        var (definition, parent) = await DefineAndCreate("parent", "spawn", c => c
            .AddFun<SpawnFun>("spawn", "spawn").When(Transition.AUTO_NEXT, "after").Origin()
            .AddFun<StepFun>("after", "step"));

        var begun = await Invoker.BeginCoreAsync(sp, Instances, definition, parent);
        Assert.Equal(new IFlowRunningStage.SubCallingStage("i1-2"), begun.ResultValue.Stage);
        Assert.Equal(FlowStatus.Blocked, parent.ExecutionStatus);
        Assert.Null(Result(parent, "after", "runs"));

        // Each handled record yields at most one more. Every child needs two records, the
        // SubCalling that begins it and its Succeeded that resumes the parent, and the parent's
        // own final Succeeded yields none, so two children make five.
        var records = new List<FlowInvocationRecord> { begun.ResultValue };
        var handled = 0;
        while (records.Count > 0)
        {
            var record = records[0];
            records.RemoveAt(0);
            handled++;
            var next = await Invoker.HandleInvocationRecordAsync(sp, record);
            records.AddRange(next.ResultValue);
        }

        Assert.Equal(5, handled);
        foreach (var id in new[] { "i1", "i1-1", "i1-2" })
        {
            Assert.Equal(FlowStatus.Succeeded, (await Instances.GetByIdAsync(id)).ExecutionStatus);
        }
        Assert.Equal(1, Result(parent, "after", "runs"));
        Assert.False(parent.HasSubCallings());
        // Handling the first record again finds the child already begun and yields nothing.
        Assert.Empty((await Invoker.HandleInvocationRecordAsync(sp, begun.ResultValue)).ResultValue);
    }

    [Fact]
    public async Task Resetup_sets_blocked_steps_up_again_and_they_stay_blocked()
    {
        var (definition, instance) = await WaitingFlow();
        await Invoker.BeginCoreAsync(sp, Instances, definition, instance);

        await Invoker.ResetupBlockedAsync(sp, definition, instance);

        // Setup ran once for the execute during Begin and once more for the re-setup, while the
        // step ran only once and still waits for "go".
        Assert.Equal(2, Result(instance, "wait", "setups"));
        Assert.Equal(1, Result(instance, "wait", "runs"));
        Assert.True(instance.IsWaitForSignal("go", definition, out _));
    }

    [Fact]
    public async Task A_throwing_step_faults_the_instance()
    {
        var (definition, instance) = await DefineAndCreate("flow", "a", c => c
            .AddFun<StepFun>("a", "step").When(Transition.AUTO_NEXT, "boom").Origin()
            .AddFun<ThrowFun>("boom", "throw"));

        // a runs, then boom throws; RunAsync catches the exception, so the call returns an error
        // result instead of throwing.
        var result = await Invoker.BeginCoreAsync(sp, Instances, definition, instance);

        Assert.Equal("i1", result.ErrorValue.InstanceId);
        var saved = await Instances.GetByIdAsync("i1");
        Assert.Equal((FlowStatus.Faulted, "boom"), (saved.ExecutionStatus, saved.ExceptionMsg));
        Assert.NotEqual(default, saved.FailedAt);
    }

    [Theory]
    [InlineData("unknown", "unknown")]
    [InlineData("goto", "nowhere")]
    public async Task A_step_that_resolves_to_nothing_or_a_goto_to_no_step_faults_naming_it(string kind, string named)
    {
        var (definition, instance) = await DefineAndCreate("flow", "a", c => c
            .AddFun(new FunDescriptor { FunIdentifier = "a", FunKind = kind }));
        // Registered after the definition is made but before Begin; kinds are looked up when a
        // step is invoked, so a late registration still counts.
        sp.GetRequiredService<IFunKindMapper>().RegisterFunKind("goto", typeof(GotoNowhereFun));

        var result = await Invoker.BeginCoreAsync(sp, Instances, definition, instance);

        // "unknown" has no mapped type, so the fun invoker throws naming the kind;
        // GotoNowhereFun's target is not in the definition, so GetTarget throws naming "nowhere".
        // Both come back as a FlowRunError from RunAsync.
        Assert.Contains(named, ((FlowRunError)result.ErrorValue).Message);
        Assert.Equal(FlowStatus.Faulted, instance.ExecutionStatus);
    }

    public class GotoNowhereFun : StepFun
    {
        protected override Task<IFunResult> Decide(FunExecutionContext context, int runs) => Task.FromResult(FunResultFactory.Goto("nowhere"));
    }
}
