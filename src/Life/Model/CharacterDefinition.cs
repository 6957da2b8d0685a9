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
            return (null == B()) ? null : B().k();
        }

        internal override void A(DefinitionManager manager)
        {
            if (manager != null)
            {
                ((Data.EntityDefinitionBase) this).a(manager);
                a().A(this);
                manager.a().A(this);
            }
        }
    }
}
