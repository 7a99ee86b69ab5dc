/*
 * Creates flow definitions and stored instances; an instance copies the definition's id, name,
 * version, area and kind and starts with status None.
 */
using System;
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Storages;

namespace Brabevik.FunFlows.Flows;

/// <summary>
/// 创建流程定义与流程实例
/// </summary>
public class FlowFactory : IFlowFactory
{
    /// <summary>
    /// A null area becomes an empty string, while a null code stays null.
    /// </summary>
    public Task<FlowDefinition> CreateNewDefinitionAsync(string id, string name, string version, string kind, string? code = null, string? area = null)
        => Task.FromResult(new FlowDefinition { Id = id, DisplayName = name, Version = version, Kind = kind, Code = code!, Area = area ?? string.Empty });

    /// <summary>
    /// A root instance is its own root; a child takes its parent's RootId from the repo.
    /// </summary>
    public async Task<FlowInstance> CreateNewInstanceAsync(IFlowInstanceRepo repo, FlowDefinition definition, string instanceId, string parentId, string? code = null)
    {
        var instance = new FlowInstance
        {
            Id = instanceId,
            ParentId = parentId,
            Code = code!,
            DefinitionId = definition.Id,
            DefinitionName = definition.DisplayName,
            DefinitionVersion = definition.Version,
            DefinitionArea = definition.Area,
            DefinitionKind = definition.Kind,
            ExecutionStatus = FlowStatus.None,
            CreatedAt = DateTimeOffset.Now.ToOffset(TimeSpan.Zero),
        };
        // The parent must already be in the repo. Taking the parent's RootId, not its id, keeps
        // the root through any depth: root, child and grandchild all get "root".
        instance.RootId = instance.HasParent() ? (await repo.GetByIdAsync(parentId)).RootId : instanceId;
        await repo.AddInstanceAsync(instance);
        return instance;
    }
}
