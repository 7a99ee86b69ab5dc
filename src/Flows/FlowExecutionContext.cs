/*
 * Bundles what one flow run needs: the service provider, the fun resolver, the definition and the
 * instance being executed. The constructor also replaces a null Pendings or Blockings on the
 * instance with an empty collection, so code that later pushes, peeks or looks up entries on a
 * deserialized instance does not meet null.
 */
using System;
using System.Collections.Generic;

using Brabevik.FunFlows.Funs;

using Brabevik.FunFlows.Utils;
using Brabevik.FunFlows.Definitions;

namespace Brabevik.FunFlows.Flows;

/// <summary>
/// 活动的执行上下文
/// </summary>
public class FlowExecutionContext {
    /// <summary>
    /// 构造一个新的实例
    /// </summary>
    /// <param name="sp">当前实例解析服务提供程序的依赖注入服务容器</param>
    /// <param name="def">本次执行的目标作品流程定义</param>
    /// <param name="instance">本次执行的流程实例</param>
    public FlowExecutionContext(IServiceProvider sp, IFunResolver resolver, FlowDefinition def, FlowInstance instance) {
        ServiceProvider = sp;
        FunResolver = resolver;
        Definition = def;
        this.Instance = instance;

        instance.Pendings ??= new ListedStack<IFunDescriptorRef>();
        instance.Blockings ??= new Dictionary<string, BlockedItem>();
    }

    /// <summary>
    /// 当前实例的解析服务提供程序
    /// </summary>
    public IServiceProvider ServiceProvider { get; }

    public IFunResolver FunResolver { get; }

    /// <summary>
    /// 本次执行的目标流程定义
    /// </summary>
    public FlowDefinition Definition { get; }

    /// <summary>
    /// 本次执行的实例
    /// </summary>
    public FlowInstance Instance { get; }
}
