/*
 * Reads and writes per-step results kept in the instance's two-level StepResults map, keyed first
 * by fun id and then by record key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Flows;

public static partial class FlowInstanceExtensions {

    /// <summary>
    /// Returns an F# Result instead of null: Error names whichever level is missing, the step or
    /// the record key, and Ok carries the stored token.
    /// </summary>
    public static FSharpResult<JToken, string> GetStepResultAsResult(this FlowInstance instance, string funId, string recordKey) {
        if (!instance.StepResults.TryGetValue(funId, out var dict)) {
            return FSharpResult<JToken, string>.NewError($"尚无相关Step({funId})结果");
        }
        if (!dict.TryGetValue(recordKey, out var token)) {
            return FSharpResult<JToken, string>.NewError($"尚无相关RecordKey=({recordKey})结果");
        }
        return FSharpResult<JToken, string>.NewOk(token);
    }

    /// <summary>
    /// 获得指定Step的上一个步骤执行结果。
    /// </summary>
    /// <param name="instance"></param>
    /// <returns></returns>
    public static JToken GetStepResult(this FlowInstance instance, string funId, string recordKey) {
        // Gives null both when the step or key is absent and when null was stored, so callers
        // cannot tell these apart.
        if (!instance.StepResults.TryGetValue(funId, out var record))
            return null;
        if (!record.TryGetValue(recordKey, out var token))
            return null;
        return token;
    }

    /// <summary>
    /// 设置指定Step的步骤执行结果
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="token"></param>
    public static void SetStepResult(this FlowInstance instance, string funId, string recordKey, JToken token) {
        // The inner dictionary is created on the first write for a step, and later writes to the
        // same key overwrite.
        if (!instance.StepResults.TryGetValue(funId, out var record)) {
            record = new Dictionary<string, JToken>();
            instance.StepResults[funId] = record;
        }
        record[recordKey] = token;
    }
}
