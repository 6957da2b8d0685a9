/*
 * Describes an artifact: A reports ArtifactItem as the item type to build, and attaching to a
 * non-null manager runs the base step, then adds the definition to the artifact group and the root
 * group.
 */
using System;
using ProtoBuf;

namespace Life.Model
{
    [ProtoContract]
    public sealed class ArtifactDefinition : RootDefinition
    {
        public override Type A()
        {
            return typeof(ArtifactItem);
        }

        internal ArtifactDefinition()
        {
        }

        public ArtifactDefinitionGroup a()
        {
            return (null == Manager) ? null : Manager.Artifacts;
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
