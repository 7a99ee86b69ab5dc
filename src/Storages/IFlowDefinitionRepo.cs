/*
 * Storage contract for flow definitions. Definitions are added, looked up by id or by code (which
 * may return null), paged through with a predicate plus skip and take, and deleted by id with a
 * bool result.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Brabevik.FunFlows.Definitions;

namespace Brabevik.FunFlows.Storages;

public interface IFlowDefinitionRepo
{
    Task AddDefinitionAsync(FlowDefinition definition);
    Task<FlowDefinition> GetByIdAsync(string id);
    Task<FlowDefinition?> GetByCodeAsync(string code);
    Task<IList<FlowDefinition>> GetDefinitionsAsync(Expression<Func<FlowDefinition, bool>> predicate, int skip, int take);
    Task<bool> DeleteByIdAsync(string id);
}
