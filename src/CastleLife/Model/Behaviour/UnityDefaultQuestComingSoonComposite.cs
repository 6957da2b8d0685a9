/*
 * Builds a small tree for a quest building shown as coming soon. After the asset step, a
 * PrioritySelector either handles removal or, on a Focused event, opens a ComingSoon prompt with
 * the tutorial-active prompt background. No view-state check guards the prompt, unlike the other
 * quest trees.
 */
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;

namespace CastleLife.Model.Behaviour
{

	public class UnityDefaultQuestComingSoonComposite : TileObjectCompositeBaseView
	{
		override public Composite<object> tree
		{
			get {
				return new Sequence
				(
					new AssetDecoratorContinue(this),
					new PrioritySelector
					(
						new RemoveEventDecorator(this),
						new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused, new OpenPromptAction(this, PromptTypes.ComingSoon, GfxAssetName.Names.UiPopupMainPromptBackgroundTutorialActive))
					)
				);
			}
		}
	}
}
