using System;
using Brabevik.FunFlows.Definitions;

namespace Brabevik.FunFlows.Funs;

/// <summary>
/// 根据活动种类创建活动：先从服务容器获取，否则直接构造
/// </summary>
public class FunResolver : IFunResolver
{
    private readonly IFunKindMapper mapper;

    public FunResolver(IFunKindMapper mapper)
    {
        this.mapper = mapper;
    }

    public IFun? ResolveFun(FunExecutionContext ctx, FunDescriptor descriptor)
    {
        var type = mapper.MapFunKindToClrType(descriptor.FunKind);
        if (type == null)
        {
            return null;
        }
        var fun = (IFun)(ctx.FlowExecutionContext.ServiceProvider.GetService(type) ?? Activator.CreateInstance(type)!);
        // The setter is obsolete to warn users only; assigning it is the runtime's job.
#pragma warning disable CS0618
        fun.Descriptor = descriptor;
#pragma warning restore CS0618
        return fun;
    }
}
