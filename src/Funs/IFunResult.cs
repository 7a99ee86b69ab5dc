/*
 * The result a fun returns, tagged by FunResultKinds, with one record per kind. Next carries an
 * optional condition, suspend a signal name and goto a target id, while recur carries nothing.
 */
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Funs;

public interface IFunResult
{
    FunResultKinds ResultKind { get; }

    /// <summary>
    /// Renders the kind and its data: NextResult("ok") gives Next(ok), and NextResult(null) gives
    /// Next().
    /// </summary>
    string Summary();

    /// <summary>
    /// Condition picks the transitions to follow besides the automatic ones; null when none.
    /// </summary>
    public record NextResult(string? Condition) : IFunResult
    {
        public FunResultKinds ResultKind => FunResultKinds.Next;
        public string Summary() => $"{ResultKind}({Condition})";
    }

    public record SuspendResult(string SignalName) : IFunResult
    {
        public FunResultKinds ResultKind => FunResultKinds.Suspend;
        public string Summary() => $"{ResultKind}({SignalName})";
    }

    public record RecurResult : IFunResult
    {
        public FunResultKinds ResultKind => FunResultKinds.Recur;
        public string Summary() => $"{ResultKind}";
    }

    public record GotoResult(string TargetId) : IFunResult
    {
        public FunResultKinds ResultKind => FunResultKinds.Goto;
        public string Summary() => $"{ResultKind}({TargetId})";
    }
}
