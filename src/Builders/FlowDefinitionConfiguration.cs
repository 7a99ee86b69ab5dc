/*
 * Builds a flow definition fluently: each step builder adds its transitions to the shared
 * configuration the moment When is called, while its descriptor is only read when Apply runs.
 * FunDescriptorBuilder replaces its record through with-copies, so a descriptor handed in from
 * outside is not changed. Apply appends steps in the order they were added and transitions in the
 * order their When or AddTrans calls ran; it does not clear the definition, so a second Apply adds
 * everything again.
 */
using System.Collections.Generic;
using System.Linq;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Funs;

namespace Brabevik.FunFlows.Builders;

/// <summary>
/// Collects steps and transitions; fun kinds are registered in the mapper given here.
/// </summary>
public class FlowDefinitionConfiguration : IFlowDefinitionConfiguration
{
    private readonly IFunKindMapper mapper;
    private readonly List<IFunDescriptorBuilder> funs = new List<IFunDescriptorBuilder>();
    private readonly List<Transition> trans = new List<Transition>();

    public FlowDefinitionConfiguration(IFunKindMapper mapper)
    {
        this.mapper = mapper;
    }

    public IFunDescriptorBuilder AddFun(IFunDescriptorBuilder builder)
    {
        funs.Add(builder);
        return builder;
    }

    public IFunDescriptorBuilder AddFun(FunDescriptor descriptor) => AddFun(new FunDescriptorBuilder(this, descriptor));

    /// <summary>
    /// The kind is registered now, at configuration time, not at Apply; registering a kind again
    /// replaces its type for every step that uses it.
    /// </summary>
    public IFunDescriptorBuilder AddFun<TFun>(string id, string funKind) where TFun : IFun
    {
        mapper.RegisterFunKind(funKind, typeof(TFun));
        return AddFun(new FunDescriptorBuilder(this).WithId(id).WithKind(funKind));
    }

    public IFlowDefinitionConfiguration AddTrans(ITransitionBuilder transitionBuilder) => AddTrans(transitionBuilder.Build());

    public IFlowDefinitionConfiguration AddTrans(Transition transition)
    {
        trans.Add(transition);
        return this;
    }

    public void Apply(FlowDefinition definition)
    {
        foreach (var fun in funs)
        {
            definition.Funs.Add(fun.Build());
        }
        foreach (var transition in trans)
        {
            definition.Trans.Add(transition);
        }
    }
}

public class FunDescriptorBuilder : IFunDescriptorBuilder
{
    private readonly IFlowDefinitionConfiguration origin;
    private FunDescriptor descriptor;

    public FunDescriptorBuilder(IFlowDefinitionConfiguration origin, FunDescriptor? descriptor = null)
    {
        this.origin = origin;
        this.descriptor = descriptor ?? new FunDescriptor { FunIdentifier = string.Empty, FunKind = string.Empty };
    }

    public IFunDescriptorBuilder WithId(string id) => With(descriptor with { FunIdentifier = id });

    public IFunDescriptorBuilder WithName(string name) => With(descriptor with { DisplayName = name });

    public IFunDescriptorBuilder WithKind(string funKind) => With(descriptor with { FunKind = funKind });

    /// <summary>
    /// Append then ToList makes a new list, so the list of a descriptor passed to
    /// AddFun(FunDescriptor) stays as it was.
    /// </summary>
    public IFunDescriptorBuilder WithInput(ICmdBindFunInput cmd) => With(descriptor with { BindInputCmds = descriptor.BindInputCmds.Append(cmd).ToList() });

    public IFunDescriptorBuilder WithOutput(ICmdBindOutput cmd) => With(descriptor with { BindOutputCmds = descriptor.BindOutputCmds.Append(cmd).ToList() });

    /// <summary>
    /// Uses the id as it stands at this call, so When called before WithId gives a transition whose
    /// source is the id set so far, which is empty for a new builder.
    /// </summary>
    public IFunDescriptorBuilder When(string condition, string targetId)
    {
        origin.AddTrans(new Transition(descriptor.FunIdentifier, condition, targetId));
        return this;
    }

    public IFlowDefinitionConfiguration Origin() => origin;

    public FunDescriptor Build() => descriptor;

    private IFunDescriptorBuilder With(FunDescriptor changed)
    {
        descriptor = changed;
        return this;
    }
}

/// <summary>
/// Without a condition the transition is automatic.
/// </summary>
public class TransitionBuilder : ITransitionBuilder
{
    private string sourceId = string.Empty;
    private string condition = Transition.AUTO_NEXT;
    private string targetId = string.Empty;

    public ITransitionBuilder From(string sourceId)
    {
        this.sourceId = sourceId;
        return this;
    }

    public ITransitionBuilder To(string targetId)
    {
        this.targetId = targetId;
        return this;
    }

    /// <summary>
    /// Sets the condition and the target together; AutoTo resets the condition to AUTO_NEXT. If
    /// From is never called, the source stays empty.
    /// </summary>
    public ITransitionBuilder When(string condition, string targetId)
    {
        this.condition = condition;
        return To(targetId);
    }

    public ITransitionBuilder AutoTo(string targetId) => When(Transition.AUTO_NEXT, targetId);

    public Transition Build() => new Transition(sourceId, condition, targetId);
}
