/*
 * Fills definitions and items from JSON through one shared JsonHandler. For each definition group
 * whose name appears in the contents, it parses a list of that group's type and hands every entry
 * to the entry's own registration. It can also fill an existing object, ignoring errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Common.Serialization;

namespace Life.Model
{
    public static class JsonMapper
    {
        static JsonMapper()
        {
            json = new JsonHandler(null);
        }

        public static void A(DefinitionManager definitions, Dictionary<string, string> contents)
        {
            var groups = ((Data.ManagerBase<Data.IDefinitionGroupCollection>) definitions).A();
            foreach (var group in groups)
            {
                var name = group.A().A();
                if (contents.ContainsKey(name))
                {
                    var json = contents[name];
                    var list = JsonMapper.json.Deserialize(json, group.b(), null) as IList;
                    foreach (var entry in list)
                    {
                        var definition = entry as Data.EntityDefinitionBase;
                        // Each definition's A decides which groups receive it, so a floating
                        // campaign ends up in three groups rather than only the group that was
                        // parsed.
                        definition.A(definitions);
                    }
                }
            }
        }

        internal static void A(string content, object target)
        {
            try
            {
                JsonMapper.json.Deserialize(target, content, null);
            }
            catch (Exception)
            {
            }
        }

        private static JsonHandler json;
    }
}
