/*
 * Abstract base for funs: a subclass implements ExecuteAsync for the first run and ResumeAsync for
 * continuing after a blocking signal, and may override SetUpAsync, which by default completes at
 * once. Identifier and DisplayName read through Descriptor, so they throw NullReferenceException
 * while it is null; its setter is marked obsolete only to warn against assigning it by hand.
 */
using System;
using System.Threading.Tasks;

using Brabevik.FunFlows.Definitions;
using Brabevik.FunFlows.Funs;

namespace Brabevik.FunFlows.Funs;

/// <summary>
/// 活动的基类
/// </summary>
public abstract class FunBase : IFun {

    private FunDescriptor descriptor;

    public virtual Task SetUpAsync(FunExecutionContext context) => Task.CompletedTask;

    /// <summary>
    /// 执行Fun
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public abstract Task<IFunResult> ExecuteAsync(FunExecutionContext context);

    /// <summary>
    /// 在Fun执行过程中遇到阻塞，然后等到信号后，恢复执行Fun
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public abstract Task<IFunResult> ResumeAsync(FunExecutionContext context);

    /// <summary>
    /// 获得Fun的描述信息，该信息包含了ID，名字，版本等信息
    /// </summary>
    public FunDescriptor Descriptor {
        get => descriptor;
        [Obsolete("This property setter is managed by the runtime and should not be set manually.")]
        set => descriptor = value;
    }

    public string Identifier => IFunExtensions.GetIdentifier(this);


    public string DisplayName => IFunExtensions.GetDisplayName(this);
}
