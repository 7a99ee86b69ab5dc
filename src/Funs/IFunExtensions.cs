/*
 * Reads a fun's identifier and display name through its Descriptor, which must be non-null.
 */
using Brabevik.FunFlows.Definitions;

namespace Brabevik.FunFlows.Funs;

public static class IFunExtensions {

    public static string GetIdentifier(this IFun fun) => fun.Descriptor.FunIdentifier;

    public static string GetDisplayName(this IFun fun) => fun.Descriptor.DisplayName;
}
