// Stand-in for the JSON library's JsonName attribute: names the JSON member a field or property is
// written under. The save code (JsonWrapper) reads Name.
using System;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonNameAttribute : Attribute
    {
        public JsonNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
