/*
 * Runs one behaviour tree through a single TreeExecuter so that several tile object items can
 * share it. When built from a TileObjectCompositeBaseView, Execute first stores the given item in
 * that view's ActorItem, so the run that follows can read it. When built from a bare composite,
 * the item argument is ignored.
 */
using Common.Tree;
using Life.Model;
using Life.Unity.Common.Tree;
using Life.Unity.Model.Behaviour;

namespace Life.Unity.Model
{
    public class SharedComposite
    {
        private readonly TreeExecuter treeExecuter;
        private readonly TileObjectCompositeBaseView behaviour;

        public SharedComposite(Composite<object> composite)
        {
            this.treeExecuter = new TreeExecuter(composite);
        }

        public SharedComposite(TileObjectCompositeBaseView behaviour)
        {
            this.treeExecuter = new TreeExecuter(behaviour.Composite);
            this.behaviour = behaviour;
        }

        public void Execute(TileObjectItem item, IBehaviourTreeEvent eventItem)
        {
            if (this.behaviour != null)
            {
                this.behaviour.ActorItem = item;
            }

            this.treeExecuter.Exec(eventItem);
        }
    }
}
