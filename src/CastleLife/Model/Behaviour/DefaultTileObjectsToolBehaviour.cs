using Common.Math;
using Common.Mvc;
using Common.Tree;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Life.Unity.View;
using CastleLife.View;

namespace CastleLife.Model.Behaviour
{
	/// <summary>
	/// Tool behaviour: while active it turns focus and action-state changes into edit requests;
	/// while inactive it only listens for the tutorial activation event.
	/// </summary>
	public class DefaultTileObjectsToolBehaviour : TileObjectsToolBehaviourBase
	{
        //---------------------------------------------------------------
        // IViewBehaviour
        //---------------------------------------------------------------
        public override Composite<object> AssetBehaviour
        {
            // The first composite runs when the tool is active, the second when inactive, so the
            // burn tutorial event can only disable an active tool and the activation event only
            // enable an inactive one.
            get
            {
				// @formatter:off
				return new IsActiveChoice(this, new PrioritySelector(
					//is tutorial burn event
					new IsCustomEventDecorator(new IsCustomEventParameterDecorator(HudToolNotificationConstants.HudTool_OnBurnEnterTutorialActivation,
						new Sequence(
							new TileObjectEditDisableAction(this), 
							new SetActiveAction(this, false)
                    ))),
					//is layout changed notification (selection must be empty and the focus list must contain a zone that the object belongs to)
					new IsFocusListChangedDecorator(new HasNoEditItemDecorator(this, new IsInsideOwningZonesDecorator(this, new RequestEditFocusedItemAction(this)))),
					//is changed focus state notification
					new IsActionStateChangedNotificationDecorator(new HasNoEditItemDecorator(this, new IsChangedActionStateDecorator(TileObjectActionState.Editing, new StartEditItemAction(this)))),
					//is exit edit of site object event
					new IsEditItemFinishedDecorator(new EndEditItemAction(this))
                    ),
					//is tutorial activation event 
					new IsCustomEventDecorator(new IsCustomEventParameterDecorator(HudToolNotificationConstants.HudTool_OnActivateTutorialMode,
					      new Sequence(
						      new TileObjectEditEnableAction(this), 
						      new SetActiveAction(this, true)
				))));
				// @formatter:on
            }
		}
		
		
		//---------------------------------------------------------------
	}
}
