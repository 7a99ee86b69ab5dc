using System;
using System.Collections.Generic;

using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Utils;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Flows;

/// <summary>
/// 表示的执行的流程。
/// </summary>
public sealed class FlowInstance {
    /// <summary>
    /// 实例id
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// 如果当前实例是从其它实例派生出来的，则对应了父实例Id。
    /// 通过"父实例Id+回溯步骤ID"，就可以找到从哪个实例的哪个步骤派生出来的。这个回溯步骤，可以通过Flow定义来获得。
    /// 
    /// 如果本值为null，那么就是本次流程由正常流程的某个活动驱动而创建的实例。
    /// </summary>
    public string ParentId { get; set; }

    /// <summary>
    /// 总是对应了根实例Id，也就是可以逐一回溯父实例获得的实例Id。
    /// </summary>
    public string RootId { get; set; }

    /// <summary>
    /// 流程定义Id
    /// </summary>
    public string DefinitionId { get; set; }

    /// <summary>
    /// 流程定义名称
    /// </summary>
    public string DefinitionName { get; set; }

    /// <summary>
    /// 流程定义版本
    /// </summary>
    public string DefinitionVersion { get; set; }

    /// <summary>
    /// 流程定义领域
    /// </summary>
    public string DefinitionArea { get; set; }

    /// <summary>
    /// 流程定义种类
    /// </summary>
    public string DefinitionKind { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// 链接，用于将当前实例导引至另一个地方（通常是一个重定向链接）
    /// </summary>
    public string Link { get; set; } = string.Empty;

    /// <summary>
    /// 业务代码，通常用于显示当前实例是在处理哪个对象的实例
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// 执行状态
    /// </summary>
    public FlowStatus ExecutionStatus { get; set; }

    /// <summary>
    /// 如果有错误发生，则对应的错误信息
    /// </summary>
    public string ExceptionMsg { get; set; }

    /// <summary>
    /// 待执行的活动。这些活动通常是使用了<see cref="FunIdRef"/>引用的，也存在直接致指向活动描述本身的。但是在持久化场景下，通常无论哪种形式，都可以
    /// 从流程定义中找到对应的说明。
    /// </summary>
    public ListedStack<IFunDescriptorRef> Pendings { get; set; } = new ListedStack<IFunDescriptorRef>();

    /// <summary>
    /// 阻塞的活动。键为活动ID，值为阻塞项（含信号名）。
    /// </summary>
    public IDictionary<string, BlockedItem> Blockings { get; set; } = new Dictionary<string, BlockedItem>();

    /// <summary>
    /// 子调用列表实例列表。其中数组中的每一项对应着子调用列表的创建的实例Id。
    /// 一旦子流程抵达结束状态，则该列表中会移除对应项。
    /// </summary>
    public ListedStack<string> SubCallings { get; set; } = new ListedStack<string>();

    /// <summary>
    /// Not assigned in this class. Like SucceededAt and FailedAt, it holds default(DateTimeOffset)
    /// until set.
    /// </summary>
    public DateTimeOffset CreatedAt { get; set; }

    #region 统计信息

    /// <summary>
    /// 成功的时间
    /// </summary>
    public DateTimeOffset SucceededAt { get; set; }

    /// <summary>
    /// 失败的时间
    /// </summary>
    public DateTimeOffset FailedAt { get; set; }

    /// <summary>
    /// 行版本，用于版本控制
    /// </summary>
    public Guid RowVersion { get; set; }

    #endregion 统计信息

    /// <summary>
    /// 实例相关的临时值
    /// </summary>
    public IDictionary<string, JToken> AdditionalData { get; set; } = new Dictionary<string, JToken>();

    /// <summary>
    /// 保存每个步骤的执行结果。KeyA=步骤ID，KeyB=记录键，值=关联执行结果
    /// </summary>
    public IDictionary<string, IDictionary<string, JToken>> StepResults { get; set; } = new Dictionary<string, IDictionary<string, JToken>>();
}
