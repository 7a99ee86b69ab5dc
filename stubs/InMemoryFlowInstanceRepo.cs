// In-memory stand-in for the caller's storage of flow instances: the library does not use it;
// the tests and the example do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Brabevik.FunFlows.Flows;
using Brabevik.FunFlows.Storages;

namespace Brabevik.FunFlows.Stubs;

public class InMemoryFlowInstanceRepo : IFlowInstanceRepo
{
    private readonly Dictionary<string, FlowInstance> instances = new Dictionary<string, FlowInstance>();

    public Task<FlowInstance> GetByIdAsync(string id) => Task.FromResult(instances[id]);

    public Task<FlowInstance?> GetByCodeAsync(string code) => Task.FromResult(instances.Values.FirstOrDefault(i => i.Code == code));

    public Task<IList<FlowInstance>> GetInstancesAsync(Expression<Func<FlowInstance, bool>> predicate, int skip, int count)
        => Task.FromResult<IList<FlowInstance>>(instances.Values.AsQueryable().Where(predicate).Skip(skip).Take(count).ToList());

    public Task AddInstanceAsync(FlowInstance instance)
    {
        instances.Add(instance.Id, instance);
        return Task.CompletedTask;
    }

    public Task UpdateInstanceAsync(FlowInstance instance)
    {
        instances[instance.Id] = instance;
        return Task.CompletedTask;
    }

    public Task<bool> DeleteByIdAsync(string id) => Task.FromResult(instances.Remove(id));

    public Task DeleteByRootIdAsync(string RootId)
    {
        foreach (var instance in instances.Values.Where(i => i.RootId == RootId).ToList())
        {
            instances.Remove(instance.Id);
        }
        return Task.CompletedTask;
    }
}
