namespace Life.Controller.Behaviour
{
    using Common.Tree;
    using Common.Mvc;
    using Common.Linq;

    using Life.Model;

    //
    // Default behaviour of a non-player character.
    internal sealed class DefaultNpcBehaviour : DefaultStoryBehaviour
    {
        public DefaultNpcBehaviour()
        {
        }
    }
}
