/*
 * Storage contract for flow instances. It has the same lookups and paging as the definition
 * repository, and adds update, delete by id with a bool result, and a delete that takes a root id
 * instead of an instance id.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Brabevik.FunFlows.Flows;

namespace Brabevik.FunFlows.Storages;

public interface IFlowInstanceRepo
{
    Task<FlowInstance> GetByIdAsync(string id);
    Task<FlowInstance?> GetByCodeAsync(string code);
    Task<IList<FlowInstance>> GetInstancesAsync(Expression<Func<FlowInstance, bool>> predicate, int skip, int count);

    Task AddInstanceAsync(FlowInstance instance);
    Task UpdateInstanceAsync(FlowInstance instance);
    Task<bool> DeleteByIdAsync(string id);
    Task DeleteByRootIdAsync(string RootId);
}
