/*
 * Describes a character with item type CharacterItem; attaching to a non-null manager runs the
 * base step, then adds it to the character group and the root group, and a null manager is
 * ignored.
 */
using System;
using ProtoBuf;

namespace Life.Model
{
    [ProtoContract]
    public sealed class CharacterDefinition : RootDefinition
    {
        public override Type A()
        {
            return typeof(CharacterItem);
        }

        internal CharacterDefinition()
        {
        }

        public CharacterDefinitionGroup a()
        {
            return (null == Manager) ? null : Manager.Characters;
        }

        internal override void A(DefinitionManager manager)
        {
            if (manager != null)
            {
                ((Data.EntityDefinitionBase) this).a(manager);
                a().A(this);
                manager.Roots.A(this);
            }
        }
    }
}
