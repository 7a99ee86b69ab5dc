/*
 * Checks the definition side without running any step: the configuration's output and kind
 * registrations, the factory's root ids and storage, the serde's round trip, and the definition's
 * parent and ancestor queries. Each test builds its own mapper, repo and definition, so the tests
 * share nothing.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brabevik.FunFlows.Builders;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Flows;
using Brabevik.FunFlows.Funs;
using Brabevik.FunFlows.Stubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Tests;

public class DefinitionTests
{
    [Fact]
    public void Configuration_applies_steps_transitions_and_kinds()
    {
        var mapper = new FunKindMapper();
        var definition = new FlowDefinition();
        // The "c" step comes in as a ready descriptor, so it registers no kind; "step" is already
        // mapped by the first AddFun.
        new FlowDefinitionConfiguration(mapper)
            .AddFun<StepFun>("a", "step").WithName("A").When("yes", "b").Origin()
            .AddFun<WaitFun>("b", "wait").Origin()
            .AddFun(new FunDescriptor { FunIdentifier = "c", FunKind = "step" }).WithInput(new SetCondition("x")).Origin()
            .AddTrans(new TransitionBuilder().From("a").AutoTo("c"))
            .Apply(definition);

        Assert.Equal(new[] { "a", "b", "c" }, definition.Funs.Select(f => f.FunIdentifier));
        Assert.Equal("A", definition.GetFunDescriptor("a")!.DisplayName);
        Assert.IsType<SetCondition>(Assert.Single(definition.GetFunDescriptor("c")!.BindInputCmds));
        // The When transition comes first because it is added during the chain, before the
        // AddTrans call; From and AutoTo give it an AUTO_NEXT condition.
        Assert.Equal(new[] { new Transition("a", "yes", "b"), new Transition("a", Transition.AUTO_NEXT, "c") }, definition.Trans);
        Assert.Equal(typeof(WaitFun), mapper.MapFunKindToClrType("wait"));
        Assert.Null(mapper.MapFunKindToClrType("unknown"));
    }

    [Fact]
    public async Task Factory_gives_a_child_its_parents_root_and_stores_it()
    {
        var factory = new FlowFactory();
        var repo = new InMemoryFlowInstanceRepo();
        var definition = await factory.CreateNewDefinitionAsync("def", "Def", "1", "kind", code: "code");
        var root = await factory.CreateNewInstanceAsync(repo, definition, "root", null!);
        var child = await factory.CreateNewInstanceAsync(repo, definition, "child", root.Id);
        var grandChild = await factory.CreateNewInstanceAsync(repo, definition, "grandchild", child.Id);

        Assert.Equal("root", root.RootId);
        // The grandchild takes its RootId from the child, which had taken it from the root.
        Assert.Equal("root", grandChild.RootId);
        Assert.Equal(("def", "Def", "1", "kind", FlowStatus.None), (grandChild.DefinitionId, grandChild.DefinitionName, grandChild.DefinitionVersion, grandChild.DefinitionKind, grandChild.ExecutionStatus));
        // Same, not just equal: the in-memory repo keeps the object itself.
        Assert.Same(grandChild, await repo.GetByIdAsync("grandchild"));
    }

    [Fact]
    public void Serde_round_trip_keeps_extras_and_bindings_and_reads_from_a_larger_document()
    {
        var serde = new FlowDefinitionSerde();
        var definition = new FlowDefinition { Id = "def", EntryId = "a", Version = "2" };
        definition.Extras["owner"] = "me";
        definition.Funs.Add(new FunDescriptor { FunIdentifier = "a", FunKind = "step", BindInputCmds = { new SetCondition("yes") } });
        // A date-like string; the round trip below compares text, so it must come back as this
        // same string.
        definition.Funs[0].Extras["at"] = "2024-01-01T00:00:00+02:00";
        definition.Trans.Add(new Transition("a", "yes", "a"));

        var json = serde.Serialize(definition);
        var copy = serde.Deserialize(json);
        // The definition sits after an unrelated object whose "x" property has to be passed over,
        // which tests the reader overload's search by name.
        using var reader = new JsonTextReader(new StringReader($"{{\"other\":{{\"x\":1}},\"definition\":{json}}}"));
        var found = serde.Deserialize(reader, "definition");

        foreach (var read in new[] { copy, found })
        {
            Assert.Equal(json, serde.Serialize(read));
            // Comparing with a fresh SetCondition needs the binding to come back as that class
            // with the same value, which the "$type" entries allow.
            Assert.Equal(new SetCondition("yes"), Assert.Single(read.Funs[0].BindInputCmds));
            Assert.Equal("me", read.Extras["owner"]);
        }
    }

    [Fact]
    public void Ancestors_come_parents_first_then_theirs()
    {
        var definition = new FlowDefinition { EntryId = "e" };
        foreach (var id in new[] { "e", "a", "b", "c" })
        {
            definition.Funs.Add(new FunDescriptor { FunIdentifier = id, FunKind = "step" });
        }
        foreach (var (source, target) in new[] { ("e", "a"), ("e", "b"), ("a", "c"), ("b", "c"), ("c", "e") })
        {
            definition.Trans.Add(new Transition(source, Transition.AUTO_NEXT, target));
        }

        Assert.Equal("e", definition.GetEntryPoint().FunIdentifier);
        // c's parents a and b come first, then their parent e. The test expects the entry to have
        // no parents even with c→e, so the walk stops at e and c is not its own ancestor.
        Assert.Equal(new[] { "a", "b", "e" }, definition.GetAncestorsOf(definition.GetFunDescriptor("c")!).Select(f => f.FunIdentifier));
        Assert.Empty(definition.GetParentsOf(definition.GetEntryPoint()));

        // A retry loop between two non-entry steps: each step is walked once.
        definition.Trans.Add(new Transition("c", Transition.AUTO_NEXT, "b"));
        // With c→b, b's parents are e and c, so c is reached through b and listed once, after e.
        Assert.Equal(new[] { "a", "b", "e", "c" }, definition.GetAncestorsOf(definition.GetFunDescriptor("c")!).Select(f => f.FunIdentifier));
    }
}
