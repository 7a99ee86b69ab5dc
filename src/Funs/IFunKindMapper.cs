/*
 * Maps fun kind strings to CLR types; registration chains, and lookup may return null.
 */
using System;

namespace Brabevik.FunFlows.Funs;

public interface IFunKindMapper
{
    IFunKindMapper RegisterFunKind(string funKind, Type funClrType);

    Type? MapFunKindToClrType(string funKind);
}
