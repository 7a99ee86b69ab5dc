/*
 * Outcome kinds a fun can report; IFunResult has one record per kind.
 */
using Newtonsoft.Json.Linq;

namespace Brabevik.FunFlows.Funs;

public enum FunResultKinds
{
    Next,
    Suspend,
    Recur,
    Goto,
}
