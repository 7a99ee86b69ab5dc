/*
 * Fluent builder contracts for assembling a flow definition. Funs and transitions are added
 * through the configuration, each builder setter returns its builder for chaining, and Apply hands
 * the collected parts to a FlowDefinition.
 */
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Funs;

namespace Brabevik.FunFlows.Builders;

public interface IFlowDefinitionConfiguration
{
    IFunDescriptorBuilder AddFun(IFunDescriptorBuilder builder);
    IFunDescriptorBuilder AddFun(FunDescriptor descriptor);
    /// <summary>
    /// The type parameter ties the new descriptor to a concrete fun type, which must implement
    /// IFun.
    /// </summary>
    IFunDescriptorBuilder AddFun<TFun>(string id, string funKind) where TFun : IFun;

    IFlowDefinitionConfiguration AddTrans(ITransitionBuilder transitionBuilder);
    IFlowDefinitionConfiguration AddTrans(Transition transition);

    void Apply(FlowDefinition definition);
}

public interface IFunDescriptorBuilder
{
    IFunDescriptorBuilder WithId(string id);
    IFunDescriptorBuilder WithName(string name);
    IFunDescriptorBuilder WithKind(string funKind);
    IFunDescriptorBuilder WithInput(ICmdBindFunInput cmd);
    IFunDescriptorBuilder WithOutput(ICmdBindOutput cmd);
    IFunDescriptorBuilder When(string condition, string targetId);

    /// <summary>
    /// Returns to the configuration, so chaining can go on with other funs or transitions.
    /// </summary>
    IFlowDefinitionConfiguration Origin();
    FunDescriptor Build();
}

public interface ITransitionBuilder
{
    ITransitionBuilder From(string sourceId);
    ITransitionBuilder To(string targetId);
    ITransitionBuilder When(string condition, string targetId);
    ITransitionBuilder AutoTo(string targetId);
    Transition Build();
}
