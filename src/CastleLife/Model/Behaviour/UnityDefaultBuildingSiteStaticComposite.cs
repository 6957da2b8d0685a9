/*
 * Building-site variant whose edit loop receives an empty action list, leaving the rest of the
 * shared building-site tree unchanged.
 */
using Life.Unity.Model;

namespace CastleLife.Model.Behaviour
{
    public class UnityDefaultBuildingSiteStaticComposite : UnityDefaultBuildingSiteBaseComposite
    {
        protected override ViewEventAction[] GetEditActions()
        {
            return new ViewEventAction[0];
        }
    }
}
