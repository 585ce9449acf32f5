/*
 * Builds one shared System.Text.Json options object and sends every Serialize and Deserialize call
 * through it. Type contracts come from the default resolver, and a modifier then renames members.
 * A converter handles DecimalX values.
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using IntXLib;
using JsonFx.Json;

/// <summary>
/// Turns objects into JSON text and back: public fields and properties, each under its JsonName
/// where it has one; a DecimalX travels as a string of its decimal text.
/// </summary>
public static class JsonWrapper
{
    private static readonly JsonSerializerOptions Options = CreateOptions();

    public static string Serialize(object data)
    {
        // Serializing by the runtime type writes a derived type's own members as well; a null
        // value goes through as object and comes out as the JSON null.
        return JsonSerializer.Serialize(data, null == data ? typeof(object) : data.GetType(), Options);
    }

    public static T Deserialize<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, Options);
    }

    private static JsonSerializerOptions CreateOptions()
    {
        DefaultJsonTypeInfoResolver Resolver = new DefaultJsonTypeInfoResolver();
        // The modifier runs on each type's contract after the default resolver has built it, so
        // the renaming covers every type the options see.
        Resolver.Modifiers.Add(ApplyJsonNames);
        JsonSerializerOptions options = new JsonSerializerOptions();
        // Without this, public fields would be skipped, because System.Text.Json reads only
        // properties by default.
        options.IncludeFields = true;
        options.TypeInfoResolver = Resolver;
        options.Converters.Add(new DecimalXConverter());
        return options;
    }

    private static void ApplyJsonNames(JsonTypeInfo typeInfo)
    {
        foreach (JsonPropertyInfo Property in typeInfo.Properties)
        {
            MemberInfo Member = Property.AttributeProvider as MemberInfo;
            JsonNameAttribute Name = null == Member ? null : Member.GetCustomAttribute<JsonNameAttribute>();
            // A missing attribute or an empty name keeps the member's default name.
            if (null != Name && !string.IsNullOrEmpty(Name.Name))
            {
                Property.Name = Name.Name;
            }
        }
    }

    private class DecimalXConverter : JsonConverter<DecimalX>
    {
        public override DecimalX Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Expects a JSON string token, because GetString throws on a number, and hands the
            // text to the DecimalX string constructor.
            return new DecimalX(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, DecimalX value, JsonSerializerOptions options)
        {
            // Uses the ToString text, which Read turns back into a DecimalX.
            writer.WriteStringValue(value.ToString());
        }
    }
}
