using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Funs;

public interface IFunResult
{
    FunResultKinds ResultKind { get; }

    string Summary();
}
