/*
 * Holds one flow definition as a serializable data object: identity and descriptive strings, the
 * entry id, the step descriptors, the transitions between them, a UTC creation time and a row
 * version.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Definitions;

/// <summary>
/// 表示了一个完整流程。
/// </summary>
public sealed class FlowDefinition {

    #region Properties

    /// <summary>
    /// 流程定义id
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// 流程的领域
    /// </summary>
    public string Area { get; set; } = string.Empty;

    /// <summary>
    /// 流程的种类
    /// </summary>
    public string Kind { get; set; } = string.Empty;

    /// <summary>
    /// 流程名称
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// 流程版本
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// 业务代码。通常某些流程要操作的业务代码，对应了业务表中的业务代码。
    /// 使用业务代码可以快速地定位目标流程。
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// 流程定义的入口Id
    /// </summary>
    public string EntryId { get; set; }

    /// <summary>
    /// Pending or blocked entries that hold only an id are resolved against this list by
    /// FunIdentifier.
    /// </summary>
    public IList<FunDescriptor> Funs { get; set; } = new List<FunDescriptor>();

    public IList<Transition> Trans { get; set; } = new List<Transition>();

    /// <summary>
    /// Defaults to the moment of construction at offset zero; a stored value read during
    /// deserialization replaces it.
    /// </summary>
    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.Now.ToOffset(TimeSpan.Zero);

    [JsonExtensionData]
    public IDictionary<string, JToken> Extras { get; set; } = new Dictionary<string, JToken>();

    public Guid RowVersion { get; set; }


    #endregion Properties

}
