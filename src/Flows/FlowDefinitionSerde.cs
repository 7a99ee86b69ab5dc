using Brabevik.FunFlows.Definitions;
using Newtonsoft.Json;

namespace Brabevik.FunFlows.Flows;

/// <summary>
/// Bindings keep their own classes through "$type" (TypeNameHandling.Auto); date strings in
/// Extras stay strings.
/// </summary>
public class FlowDefinitionSerde : IFlowDefinitionSerde
{
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto,
        DateParseHandling = DateParseHandling.None,
    };

    public FlowDefinition Deserialize(string str) => JsonConvert.DeserializeObject<FlowDefinition>(str, settings)!;

    /// <summary>
    /// Reads on to the first property named defPropName, at any depth, and reads its value.
    /// </summary>
    public FlowDefinition Deserialize(JsonTextReader reader, string defPropName)
    {
        while (reader.Read())
        {
            if (reader.TokenType == JsonToken.PropertyName && (string?)reader.Value == defPropName)
            {
                reader.Read();
                return JsonSerializer.Create(settings).Deserialize<FlowDefinition>(reader)!;
            }
        }
        throw new JsonSerializationException($"JSON中找不到流程定义属性({defPropName})");
    }

    public string Serialize(FlowDefinition definition) => JsonConvert.SerializeObject(definition, settings);
}
