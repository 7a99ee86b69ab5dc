/*
 * Builds a two-way approval flow, runs it until it waits, then sends the command-line value as the
 * signal that picks the branch. The container holds every service as a singleton, so the mapper
 * filled while configuring is the one the resolver later reads, and the factory and the invoker
 * share one in-memory instance repo. The calls go in a fixed order: definition, configuration,
 * instance, begin, then signal.
 */
using System;
using System.Threading.Tasks;
using Brabevik.FunFlows.Builders;
using Brabevik.FunFlows.Flows;
using Brabevik.FunFlows.Funs;
using Brabevik.FunFlows.Storages;
using Brabevik.FunFlows.Stubs;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

if (args.Length == 0)
{
    Console.WriteLine("Usage: dotnet run --project examples/Brabevik.FunFlows.Example -- <true|false>");
    Console.WriteLine("The value is the approval signal; true takes the 'accept' step, false the 'reject' step.");
    return;
}

var sp = new ServiceCollection()
    .AddSingleton<IFunKindMapper, FunKindMapper>()
    .AddSingleton<IFunResolver, FunResolver>()
    .AddSingleton<IFunInvoker, FunInvoker>()
    .AddSingleton<IFlowInvoker, FlowInvoker>()
    .AddSingleton<IFlowFactory, FlowFactory>()
    .AddSingleton<IFlowDefinitionSerde, FlowDefinitionSerde>()
    .AddSingleton<IFlowInstanceRepo, InMemoryFlowInstanceRepo>()
    .AddSingleton<IFlowDefinitionRepo, InMemoryFlowDefinitionRepo>()
    .BuildServiceProvider();
var factory = sp.GetRequiredService<IFlowFactory>();
var invoker = sp.GetRequiredService<IFlowInvoker>();
var instances = sp.GetRequiredService<IFlowInstanceRepo>();

var definition = await factory.CreateNewDefinitionAsync("approval", "Approval", "1", "example");
definition.EntryId = "ask";
// AddFun<T> registers "ask" and "record" in the shared mapper as it goes; both outcome steps use
// the one "record" kind and differ only by id and display name.
new FlowDefinitionConfiguration(sp.GetRequiredService<IFunKindMapper>())
    .AddFun<AskFun>("ask", "ask").When("true", "accept").When("false", "reject").Origin()
    .AddFun<RecordFun>("accept", "record").WithName("accepted").Origin()
    .AddFun<RecordFun>("reject", "record").WithName("rejected").Origin()
    .Apply(definition);
Console.WriteLine(sp.GetRequiredService<IFlowDefinitionSerde>().Serialize(definition));

// The null parent makes this a root instance whose RootId is its own id; the factory also stores
// it in the repo.
var instance = await factory.CreateNewInstanceAsync(instances, definition, "request-1", null!);
// Begin pushes "ask"; its Suspend blocks it on "approval", so the run ends with nothing pending
// and the step blocked.
await invoker.BeginCoreAsync(sp, instances, definition, instance);
Console.WriteLine($"After begin: {instance.ExecutionStatus}");

// The JValue holds the raw string, and AskFun turns it back into text for the condition: "true"
// matches the accept transition, "false" the reject one. Any other text, such as "yes", matches no
// transition out of "ask", so nothing is pushed and the instance still ends Succeeded with no
// decision recorded.
await invoker.SignalCoreAsync(sp, instances, definition, instance, "approval", new JValue(args[0]));
Console.WriteLine($"After signal '{args[0]}': {instance.ExecutionStatus}");
Console.WriteLine($"Step results: {JsonConvert.SerializeObject(instance.StepResults)}");

/// <summary>
/// Waits for the "approval" signal, then goes on with the signal's value as the condition.
/// </summary>
public class AskFun : FunBase
{
    public override Task<IFunResult> ExecuteAsync(FunExecutionContext context) => Task.FromResult(FunResultFactory.Suspend("approval"));

    public override Task<IFunResult> ResumeAsync(FunExecutionContext context) => Task.FromResult(FunResultFactory.Next(context.SignalValue.ToString()));
}

/// <summary>
/// Writes its own name as the decision.
/// </summary>
public class RecordFun : FunBase
{
    public override Task<IFunResult> ExecuteAsync(FunExecutionContext context)
    {
        context.Instance.SetStepResult(Identifier, "decision", DisplayName);
        return Task.FromResult(FunResultFactory.Next());
    }

    public override Task<IFunResult> ResumeAsync(FunExecutionContext context) => ExecuteAsync(context);
}
