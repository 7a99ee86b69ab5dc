/*
 * Describes one step (fun) of a flow, and a lighter reference to it that holds only its
 * identifier. Both implement IFunDescriptorRef, and Match dispatches on the runtime type so a
 * caller handles each shape with its own delegate.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Definitions;

public record FunDescriptor : IFunDescriptorRef
{
    public required string FunIdentifier { get; init; }
    public required string FunKind { get; init; }
    public string DisplayName { get; init; } = "";
    public IList<ICmdBindFunInput> BindInputCmds { get; init; } = new List<ICmdBindFunInput>();
    public IList<ICmdBindOutput> BindOutputCmds { get; init; } = new List<ICmdBindOutput>();

    /// <summary>
    /// Newtonsoft puts JSON properties that match no member into Extras when reading, and writes
    /// them back when serializing, so unknown fields survive a round trip.
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken> Extras { get; set; } = new Dictionary<string, JToken>();
}

// 轻量级引用记录，替代裸 string funId
public record FunIdRef(string FunIdentifier) : IFunDescriptorRef
{
    /// <summary>
    /// Prints only the identifier instead of the record's generated member listing.
    /// </summary>
    public override string ToString() => FunIdentifier;
}

// 统一接口
public interface IFunDescriptorRef
{
    string FunIdentifier { get; }
}

// 扩展方法，用 Match 统一处理两种情况
public static class FunDescriptorRefExtensions
{
    /// <summary>
    /// 根据运行时类型分发
    /// </summary>
    public static T Match<T>(
        this IFunDescriptorRef fdr,
        Func<FunIdRef, T> mapFunId,
        Func<FunDescriptor, T> mapFunDescriptor)
    {
        // A FunIdRef("a") goes to mapFunId and a FunDescriptor goes to mapFunDescriptor; any other
        // implementation throws, naming its runtime type.
        return fdr switch
        {
            FunIdRef idRef => mapFunId(idRef),
            FunDescriptor descriptor => mapFunDescriptor(descriptor),
            _ => throw new NotImplementedException($"unsupported impl for {nameof(IFunDescriptorRef)}={fdr.GetType()}"),
        };
    }
}
