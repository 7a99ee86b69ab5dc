/*
 * Drives one FlowInstance, with a one-fun FlowDefinition, through its pending list, signal
 * blockings, sub-calling stack, additional data and step results, checking the returned values and
 * which misuse throws a plain Exception.
 */
using System;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Flows;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Tests;

public class InstanceTests
{
    [Fact]
    public void Pendings_push_peek_and_remove()
    {
        var definition = new FlowDefinition { Id = "def" };
        var a = new FunDescriptor { FunIdentifier = "a", FunKind = "step" };
        var b = new FunDescriptor { FunIdentifier = "b", FunKind = "step" };
        definition.Funs.Add(a);
        var instance = new FlowInstance { DefinitionId = "def" };

        // Pendings pushed with false are not peeked, so the next peek is null until b is pushed
        // again with true.
        instance.PushPendings(new[] { a, b }, false);
        Assert.Null(instance.PeekPending(definition));
        instance.PushPending(b, true);
        Assert.Same(b, instance.PeekPending(definition));
        // b is now listed twice, so both removals succeed, and only then does a come back from
        // PeekPending.
        instance.RemovePending(b);
        instance.RemovePending(b);
        Assert.Same(a, instance.PeekPending(definition));
        instance.RemovePending(a);
        Assert.False(instance.HasPendings());
        Assert.Throws<Exception>(() => instance.RemovePending(a));
    }

    [Fact]
    public void Blockings_sub_callings_and_data()
    {
        var definition = new FlowDefinition { Id = "def" };
        var a = new FunDescriptor { FunIdentifier = "a", FunKind = "step" };
        definition.Funs.Add(a);
        var instance = new FlowInstance { DefinitionId = "def" };

        instance.BlockFun(a, "go", false);
        Assert.False(instance.IsWaitForSignal("other", definition, out _));
        Assert.True(instance.IsWaitForSignal("go", definition, out var waiting));
        Assert.Same(a, waiting);
        // A definition whose Id differs from the instance's DefinitionId makes the call throw
        // instead of searching it.
        Assert.Throws<Exception>(() => instance.IsWaitForSignal("go", new FlowDefinition { Id = "other" }, out _));

        instance.PushSubCalling("c1");
        instance.PushSubCalling("c2");
        // The last id pushed is peeked first, as on a stack.
        Assert.Equal("c2", instance.PeekSubCalling());
        Assert.True(instance.RemoveSubCalling("c2"));
        Assert.Throws<Exception>(() => instance.RemoveSubCalling("c2"));

        instance.SetAdditionalData<int>("n", 3);
        instance.SetStepResult("a", "k", "v");
        Assert.Equal(3, instance.GetAdditionalData<int>("n"));
        // A missing key gives the type's default, here 0, while GetStepResultAsResult reports a
        // missing key through IsError.
        Assert.Equal(0, instance.GetAdditionalData<int>("missing"));
        Assert.Equal("v", instance.GetStepResult("a", "k"));
        Assert.True(instance.GetStepResultAsResult("a", "missing").IsError);
    }
}
