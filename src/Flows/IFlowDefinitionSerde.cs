/*
 * Converts flow definitions to and from JSON text; one overload reads from a Newtonsoft reader
 * with a property name.
 */
using Brabevik.FunFlows.Definitions;
using Newtonsoft.Json;

namespace Brabevik.FunFlows.Flows;

public interface IFlowDefinitionSerde
{
    FlowDefinition Deserialize(string str);
    FlowDefinition Deserialize(JsonTextReader reader, string defPropName);
    string Serialize(FlowDefinition definition);
}
