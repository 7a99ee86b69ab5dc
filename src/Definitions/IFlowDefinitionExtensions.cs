/*
 * Graph queries over a definition's funs and transitions. GetParentsOf finds the sources of
 * transitions that target a fun. GetAncestorsOf recurses through those parents with a shared
 * visited set, and DistinctByFunId then drops repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brabevik.FunFlows.Definitions;

public static class IFlowDefinitionExtensions
{
    public static FunDescriptor GetEntryPoint(this FlowDefinition definition) => definition.GetFunDescriptor(definition.EntryId);

    /// <summary>
    /// SingleOrDefault gives null when no fun has the id, and throws if two funs share it.
    /// </summary>
    public static FunDescriptor? GetFunDescriptor(this FlowDefinition definition, string funId) => definition.Funs.SingleOrDefault(i => i.FunIdentifier == funId);

    public static List<FunDescriptor> GetParentsOf(this FlowDefinition definition, FunDescriptor descriptor)
    {
        var rtv = new List<FunDescriptor>();
        // The entry fun always gets an empty list, even when a transition points back to it, so
        // ancestor walks end there.
        if (descriptor.FunIdentifier == definition.EntryId)
        {
            return rtv;
        }

        var parents = definition.Trans.Where(t => t.TargetId == descriptor.FunIdentifier).ToList();

        foreach (var p in parents)
        {
            var funId = p.SourceId;
            // A transition whose source id matches no fun throws instead of being skipped.
            var parent = definition.Funs.FirstOrDefault(f => f.FunIdentifier == funId) ?? throw new Exception($"找不到指定条件的Fun (FunId={funId})");

            // Several transitions from one source, for example with different conditions, add that
            // parent only once.
            if (!rtv.Any(i => i.FunIdentifier == parent.FunIdentifier))
            {
                rtv.Add(parent);
            }
        }

        return rtv;
    }

    /// <summary>
    /// <paramref name="visited"/> holds the ids already walked, so a transition loop between
    /// non-entry steps walks each step once.
    /// </summary>
    public static IList<FunDescriptor> GetAncestorsOf(this FlowDefinition definition, FunDescriptor descriptor, HashSet<string>? visited = null)
    {
        var rtv = new List<FunDescriptor>();
        visited ??= new HashSet<string>();

        // 1. 获取直属父级
        var directParents = GetParentsOf(definition, descriptor);
        rtv.AddRange(directParents);

        // 2. 递归遍历每个父级，获取其所有祖先
        foreach (var parent in directParents.Where(p => visited.Add(p.FunIdentifier)))
        {
            var ancestors = GetAncestorsOf(definition, parent, visited);
            rtv.AddRange(ancestors);
        }

        // Branches can reach the same ancestor. With A->B, A->C, B->D and C->D, where A has no
        // parents, D collects B, C, A, A, which is trimmed to B, C, A.
        return rtv.DistinctByFunId().ToList();
    }

    /// <summary>
    /// Keeps the first item for each identifier and preserves order; the method is lazy and runs
    /// when ToList enumerates it.
    /// </summary>
    private static IEnumerable<FunDescriptor> DistinctByFunId(this IEnumerable<FunDescriptor> source)
    {
        var keys = new HashSet<string>();
        foreach (var item in source)
        {
            if (!keys.Contains(item.FunIdentifier))
            {
                keys.Add(item.FunIdentifier);
                yield return item;
            }
        }
    }
}
