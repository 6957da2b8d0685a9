/*
 * Builds the same tree as the swamp cottage composite for the wizard tower. The only difference is
 * that the QuestOffer popup uses the magic button asset. The edit loop again comes ahead of
 * removal in the selector.
 */
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace CastleLife.Model.Behaviour
{

	public class UnityDefaultQuestWizardTowerComposite : TileObjectCompositeBaseView
	{
		public UnityDefaultQuestWizardTowerComposite ()
		{
		}
		
		override public Composite<object> tree
		{
			get {
				// The edit loop gets only Apply, Cancel and Rotate; Destruct is left out.
				ViewEventAction[] canceledAndRotated = new ViewEventAction[]{ViewEventAction.Apply, ViewEventAction.Cancel, ViewEventAction.Rotate};

				return new Sequence
				(
					new IconsLoopHarvestDecoratorContinue(this, GfxInGameIconName.Convert.CurrentOffers),
					new AssetDecoratorContinue(this),
					new ConstructEffectDecoratorContinue(this),
					new ConstructedEffectDecoratorContinue(this),
					new PrioritySelector
					(
						new EditLoopDecorator(this, canceledAndRotated),
						new RemoveEventDecorator(this),
						new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
							new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused, new OpenPopupAdvancedAction(this, PopupNames.Names.Building, PopupOpenType.PopupOpenTypes.QuestOffer, string.Empty, GfxAssetName.Names.UiPopupButtonMagicActive))
						),
						new ConstructLoopDecorator(this, AudioClipName.Convert.MonsterHouseConstruction, AfxInGameIconName.Convert.Construction)
					)
				);
			}
		}
	}
}
