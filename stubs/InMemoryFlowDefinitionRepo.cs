// In-memory stand-in for the caller's storage of flow definitions: the library does not use it;
// the tests and the example do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Storages;

namespace Brabevik.FunFlows.Stubs;

public class InMemoryFlowDefinitionRepo : IFlowDefinitionRepo
{
    private readonly Dictionary<string, FlowDefinition> definitions = new Dictionary<string, FlowDefinition>();

    public Task AddDefinitionAsync(FlowDefinition definition)
    {
        definitions.Add(definition.Id, definition);
        return Task.CompletedTask;
    }

    public Task<FlowDefinition> GetByIdAsync(string id) => Task.FromResult(definitions[id]);

    public Task<FlowDefinition?> GetByCodeAsync(string code) => Task.FromResult(definitions.Values.FirstOrDefault(d => d.Code == code));

    public Task<IList<FlowDefinition>> GetDefinitionsAsync(Expression<Func<FlowDefinition, bool>> predicate, int skip, int take)
        => Task.FromResult<IList<FlowDefinition>>(definitions.Values.AsQueryable().Where(predicate).Skip(skip).Take(take).ToList());

    public Task<bool> DeleteByIdAsync(string id) => Task.FromResult(definitions.Remove(id));
}
