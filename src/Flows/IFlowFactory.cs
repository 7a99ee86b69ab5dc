/*
 * Creates new flow definitions and instances. Creating an instance also takes the instance
 * repository, a parent id and an optional code.
 */
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Storages;

namespace Brabevik.FunFlows.Flows;

public interface IFlowFactory
{
    Task<FlowDefinition> CreateNewDefinitionAsync(string id, string name, string version, string kind, string? code = null, string? area = null);

    Task<FlowInstance> CreateNewInstanceAsync(IFlowInstanceRepo repo, FlowDefinition definition, string instanceId, string parentId, string? code = null);
}
