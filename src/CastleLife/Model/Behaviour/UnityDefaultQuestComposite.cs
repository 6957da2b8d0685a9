/*
 * Builds the behaviour tree for a quest building. Its first step keeps the in-game icon in line
 * with the view state. Then come the asset, construct and constructed effects. A final
 * PrioritySelector handles removal, opens the QuestOffer popup with the upgrade button when the
 * building is Idle, focused and inside the owning playfield zones, or runs the construction loop.
 * There are no edit, destruction or production handlers.
 */
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace CastleLife.Model.Behaviour
{

	public class UnityDefaultQuestComposite : TileObjectCompositeBaseView
	{
		public UnityDefaultQuestComposite ()
		{
		}
		
		override public Composite<object> tree
		{
			get {
				// The icon step runs only on ViewStateChanged events. While Constructing, it shows
				// the offers icon. While Idle with an upgrade offer in state OK or
				// NoChargeBalance, it shows the upgrade icon. Otherwise it removes the icon. Both
				// icons sit at offset (0, -1.2, 0). The step is wrapped in DecoratorContinue, so
				// the sequence goes on to the asset step whichever branch ran.
				return new Sequence
				(
					new DecoratorContinue
					(
						new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.ViewStateChanged,
							new PrioritySelector
							(
								new IsCurrentViewStateDecorator(this, TileObjectViewState.Constructing,
									new SetIngameIconAction(this, GfxInGameIconName.Convert.CurrentOffers, new Vector3F(0f, -1.2f, 0f))),
								new HasUpgradeOfferCondition(this, new OfferState[]{OfferState.OK, OfferState.NoChargeBalance},
									new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
									    new SetIngameIconAction(this, GfxInGameIconName.Convert.UpgradeOffer, new Vector3F(0f, -1.2f, 0f))
								)),
								new RemoveIngameIconAction(this)
							)
						)
					),
					new AssetDecoratorContinue(this),
					new ConstructEffectDecoratorContinue(this),
					new ConstructedEffectDecoratorContinue(this),
					new PrioritySelector
					(
						new RemoveEventDecorator(this),
						new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
							new IsInsideOwningPlayfieldZonesDecorator(this, // must be split because zone check may not be executed for other states than TileObjectViewState.Idle atm(singleCurrentAssetName must be set in model)
								new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused, new OpenPopupAdvancedAction(this, PopupNames.Names.Building, PopupOpenType.PopupOpenTypes.QuestOffer, string.Empty, GfxAssetName.Names.UiPopupButtonUpgradeActive))
							)
						),
						new ConstructLoopDecorator(this, AudioClipName.Convert.MonsterHouseConstruction, AfxInGameIconName.Convert.Construction)
					)
				);
			}
		}
	}
}
