/*
 * Gives one fun run its flow execution context, forwarding Definition and Instance from it, plus
 * the signal value it was resumed with, which may be null. The constructor rejects a null flow
 * context, so the forwarding properties need no checks.
 */
using System;

using Brabevik.FunFlows.Flows;

using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Funs;

/// <summary>
/// 执行一个活动所必须的执行上下文信息
/// </summary>
public class FunExecutionContext {

    /// <summary>
    /// 构造一个新的实例
    /// </summary>
    /// <param name="wfCtxt"></param>
    /// <param name="signalValue"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public FunExecutionContext(FlowExecutionContext wfCtxt, JToken signalValue) {
        this.FlowExecutionContext = wfCtxt ?? throw new ArgumentNullException(nameof(wfCtxt));
        this.SignalValue = signalValue;
    }

    public FlowExecutionContext FlowExecutionContext { get; }

    public Brabevik.FunFlows.Definitions.FlowDefinition Definition => this.FlowExecutionContext.Definition;

    public virtual FlowInstance Instance => this.FlowExecutionContext.Instance;

    /// <summary>
    /// 活动执行时对阻塞点的输入值
    /// </summary>
    public virtual JToken SignalValue { get; }
}
