/*
 * Rebuilds items from JSON zip entries into an ItemManager. For each entry stream it reads the
 * whole text and splits it into dictionaries. It reads each dictionary as a RootItem to find the
 * item's concrete type, deserializes the same object again as that type and hands the result to
 * the manager. Items whose type can't be resolved are skipped.
 */
namespace Life.Model.Progress {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Common.Serialization;
    using Data;

    public sealed class ProgressJsonDeserializer : IProgressDeserializer, IDisposable {
        private readonly JsonHandler jsonHandler;

        public ProgressJsonDeserializer() {
            this.jsonHandler = new JsonHandler(null);
        }

        public EntityItemBase A() {
            return null;
        }

        public void Dispose() { }

        public Boolean A(ItemManager manager, IEnumerable<KeyValuePair<String, Stream>> entries) {
            foreach (var kvp in entries) {
                using (var reader = new StreamReader(kvp.Value)) {
                    var serialized = reader.ReadToEnd();

                    var itemManager = manager as ItemManager;
                    var dictionaries = this.jsonHandler.DecodeList(serialized, null);

                    foreach (var dictionary in dictionaries) {
                        // Each dictionary is turned back into text and parsed once, giving one
                        // object that is read twice: first as RootItem, then as the resolved type.
                        var items = this.jsonHandler.Serialize(dictionary);

                        var rootObject = this.jsonHandler.Deserialize(items);
                        var root = this.jsonHandler.Deserialize(rootObject, typeof(RootItem)) as RootItem;

                        if (null != root) {
                            Type type;

                            // A non-zero DefinitionId picks the type from the root definitions,
                            // and zero falls back to the item group named by the entry key. Either
                            // lookup returning null skips the item.
                            if (0u < root.DefinitionId) {
                                var rootDef = itemManager.Definitions.Roots.A(root.DefinitionId);

                                if (null != rootDef) {
                                    type = itemManager.Definitions.Roots.A(root.DefinitionId).A();
                                } else {
                                    continue;
                                }
                            } else {
                                var itemGroup = itemManager.Get(kvp.Key);

                                if (null != itemGroup) {
                                    type = itemGroup.ItemType;
                                } else {
                                    continue;
                                }
                            }

                            var entityItem = this.jsonHandler.Deserialize(rootObject, type) as EntityItemBase;

                            if (null != entityItem)
                                entityItem.A(itemManager);
                        }
                    }
                }
            }

            // Returns true even when items were skipped; exceptions from reading or parsing
            // propagate to the caller.
            return true;
        }
    }
}
