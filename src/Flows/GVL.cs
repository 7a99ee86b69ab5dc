/*
 * Holds one static, mutable, process-wide dictionary of named objects.
 */
using System.Collections.Generic;

namespace Brabevik.FunFlows.Flows;

public static class GVL {
    public static IDictionary<string, object> Items { get; set; } = new Dictionary<string, object>();
}
