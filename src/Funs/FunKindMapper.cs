/*
 * Maps kind names to fun types; keys are case-sensitive, a later registration of a kind replaces
 * the earlier type, and an unknown kind gives null.
 */
using System;
using System.Collections.Generic;

namespace Brabevik.FunFlows.Funs;

/// <summary>
/// 活动种类到CLR类型的映射表
/// </summary>
public class FunKindMapper : IFunKindMapper
{
    private readonly Dictionary<string, Type> kinds = new Dictionary<string, Type>();

    public IFunKindMapper RegisterFunKind(string funKind, Type funClrType)
    {
        kinds[funKind] = funClrType;
        return this;
    }

    public Type? MapFunKindToClrType(string funKind) => kinds.TryGetValue(funKind, out var type) ? type : null;
}
