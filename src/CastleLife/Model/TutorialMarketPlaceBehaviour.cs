/*
 * Tutorial tree for the market place. The asset decorator runs first, then a priority selector
 * handles remove events. On initialize it disables all sprites, and on a Focused event it opens a
 * level-requirement prompt. The prompt is sent to the view's observers as a
 * UnityOpenPromptNotification. It wraps a generic alert component built from the behaviour, its
 * view proxy and five fixed localisation keys, and it passes the behaviour again with a null final
 * argument.
 */
using Common.Tree;
using Common.Math;

using Life.Model.Data;
using Life.Unity.Model;
using Life.Model;
using Life.Unity.View;
using Life.Controller;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
namespace CastleLife.Model
{
	public class TutorialMarketPlaceBehaviour : TileObjectCompositeBaseView
	{	
		//---------------------------------------------------------------
		// IViewBehaviour
		//---------------------------------------------------------------
		public override Composite<object> tree
		{
			get
			{
				// The selector tries its branches in order, so a remove event is handled before
				// initialize or focus.
				return
					new Sequence(
						new AssetDecoratorContinue(this),
						new PrioritySelector(
							new RemoveEventDecorator(this),
							new IsInitializeEvent(new  EnableAllSpritesAction(this,false)),
							new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused, new OpenLevelRequirementAction(this))
                			)
					);
			}
		}
		
		//---------------------------------------------------------------

		internal sealed class OpenLevelRequirementAction : TreeAction
		{
			//---------------------------------------------------------------
			// Constructor
			//---------------------------------------------------------------
			public OpenLevelRequirementAction(TileObjectCompositeBaseView behaviour)
				: base(e =>
				{
					// Each focus opens a new prompt; no state here prevents repeats.
					behaviour.View.NotifyObservers(new UnityOpenPromptNotification
					                                     	(
						                                     new UnityPromptGenericAlertViewComponent
						                                     	(
							                                     behaviour, 
							                                     behaviour.ViewProxy,
						   	                                 	"IncreaseHardLevel_Popup_Title",
							                                 	"Tutorial_Tooltip_Shop",
							                                 	"Continue",
							                                 	"IncreaseHardLevel_Popup_Success",
							                                 	"Tutorial_SkipButton_Shop"
						                                     	), 
						                                     behaviour, 
						                                     null
					                                     	));
				})
			{
			}
		}
	}
}
