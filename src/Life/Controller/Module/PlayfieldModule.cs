/*
 * Connects playfield notifications to tile object and zone operations. The constructor registers a
 * model proxy and sixteen commands built around this module, and Dispose removes the same sixteen
 * IDs and then the proxy. Most internal methods run an offer through OfferExecuteNotification and
 * do their work in its callback. Placing and replacing store the offer's invoices against the new
 * tile object, import it onto a playfield under syncRoot, and hand it to PlayfieldProxy. Removal
 * unregisters the item's behaviour and debits the item and its widgets, and behaviours are picked
 * from the definition's family and registered by notification.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Mvc;
using Life.Controller.Commands;
using Life.Controller.Behaviour;
using Life.Model;
namespace Life.Controller.Module
{
  public sealed class PlayfieldModule : IModule, IDisposable
  {
    #region Behaviours

    /// <summary>
    /// One instance of each behaviour is shared by every PlayfieldModule and by every tile object
    /// it is picked for; TileObjectOfferBehaviour calls Reinitialize on the shared instance each
    /// time it picks it, before registering it.
    /// </summary>
    private static TileObjectBehaviourBase defaultSuperIndustrialBehaviour = new DefaultSuperIndustrialBehaviour ();
    private static TileObjectBehaviourBase defaultIndustrialBehaviour = new DefaultIndustrialBehaviour ();
    private static TileObjectBehaviourBase defaultProductionBehaviour = new DefaultProductionBehaviour ();
    private static TileObjectBehaviourBase defaultProductionDecayBehaviour = new DefaultProductionDecayBehaviour ();
    private static TileObjectBehaviourBase defaultMonsterBehaviour = new DefaultMonsterBehaviour ();
    private static TileObjectBehaviourBase defaultEnvironmentBehaviour = new DefaultEnvironmentBehaviour ();
    private static TileObjectBehaviourBase defaultDecorationBehaviour = new DefaultDecorationBehaviour ();
    private static TileObjectBehaviourBase defaultDungeonBuildingBehaviour = new DefaultDungeonBuildingBehaviour ();
    private static TileObjectBehaviourBase defaultMainBuildingBehaviour = new DefaultMainBuildingBehaviour ();
    private static TileObjectBehaviourBase editableMainBuildingBehaviour = new EditableMainBuildingBehaviour ();
    private static TileObjectBehaviourBase defaultQuestBuildingBehaviour = new DefaultQuestBuildingBehaviour ();
    private static TileObjectBehaviourBase defaultQuestBuildingStaticBehaviour = new DefaultQuestBuildingStaticBehaviour ();
    private static TileObjectBehaviourBase defaultCraftingBehaviour = new DefaultCraftingBehaviour ();
    private static TileObjectBehaviourBase defaultBuildingSiteBehaviour = new DefaultBuildingSiteBehaviour ();
    private static TileObjectBehaviourBase defaultBuildingSiteStaticBehaviour = new DefaultBuildingSiteStaticBehaviour ();


    #endregion

    /// <summary>
    /// Created in the constructor and registered with the model handler; Dispose removes it by
    /// type, and TileObjectImport hands each placed item to it.
    /// </summary>
    internal readonly PlayfieldProxy PlayfieldProxy;
    /// <summary>
    /// Name used to look up the user proxy in the model handler each time UserProxy is read.
    /// </summary>
    private readonly string userProxyName;
    private readonly IMvcHandler mvc;
    /// <summary>
    /// TileObjectImport holds this across the placement check, the item updates, the repository
    /// switch and the proxy call, so two imports that take it cannot interleave those steps.
    /// </summary>
    internal readonly object syncRoot = new object ();

    public PlayfieldModule (IMvcHandler mvcHandler, string userProxyName)
    {

      this.mvc = mvcHandler;
      this.userProxyName = userProxyName;

      PlayfieldProxy = new PlayfieldProxy ();
      this.mvc.ModelHandler.RegisterModelProxy (PlayfieldProxy);

      // Each notification ID gets its own command instance; the place, replace and cancel offers
      // share the PlayfieldTileObjectOfferCommand type, as do book and remove widget and the two
      // produce-offer IDs. Any ID added here must also be added to the RemoveCommand call in
      // Dispose.
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectCreateNotification.ID, new PlayfieldTileObjectCreateCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectRemoveNotification.ID, new PlayfieldTileObjectRemoveCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectPlaceOfferNotification.ID, new PlayfieldTileObjectOfferCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectPlaceNotification.ID, new PlayfieldTileObjectPlaceCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectReplaceOfferNotification.ID, new PlayfieldTileObjectOfferCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectCancelOfferNotification.ID, new PlayfieldTileObjectOfferCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectBookWidgetNotification.ID, new PlayfieldTileObjectWidgetOfferCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectRemoveWidgetNotification.ID, new PlayfieldTileObjectWidgetOfferCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectSetViewStateNotification.ID, new PlayfieldSetTileObjectSetViewStateCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldTileObjectSetActionStateNotification.ID, new PlayfieldSetTileObjectSetActionStateCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldChangeFocusListNotification.ID, new PlayfieldChangeFocusListCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldChangeActiveNotification.ID, new PlayfieldChangeActiveCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldSetupTileObjectsBehaviourNotification.ID, new PlayfieldSetupTileObjectsBehaviourCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldZoneOfferNotification.ID, new PlayfieldZoneOfferCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldHarvestBuildingExecuteProduceOfferNotification.ID, new PlayfieldHarvestBuildingProduceOfferCommand (this));
      this.mvc.GetController().RegisterCommand (PlayfieldHarvestBuildingCancelProduceOfferNotification.ID, new PlayfieldHarvestBuildingProduceOfferCommand (this));
    }

    internal IUserProxy UserProxy
    {
      get
      {
        // Resolved by name on every read and not cached; the as cast yields null when the handler
        // returns null or a proxy that is not an IUserProxy, so callers test for null before using
        // it.
        return mvc.ModelHandler.RetrieveModelProxy(userProxyName) as IUserProxy;
      }
    }

    public void Dispose ()
    {
      // Removes exactly the sixteen IDs registered in the constructor, then the proxy; keep both
      // lists in step when commands change.
      this.mvc.GetController().RemoveCommand (
        PlayfieldTileObjectCreateNotification.ID,
        PlayfieldTileObjectRemoveNotification.ID,
        PlayfieldTileObjectPlaceOfferNotification.ID,
        PlayfieldTileObjectPlaceNotification.ID,
        PlayfieldTileObjectReplaceOfferNotification.ID,
        PlayfieldTileObjectCancelOfferNotification.ID,
        PlayfieldTileObjectBookWidgetNotification.ID,
        PlayfieldTileObjectRemoveWidgetNotification.ID,
        PlayfieldTileObjectSetViewStateNotification.ID,
        PlayfieldTileObjectSetActionStateNotification.ID,
        PlayfieldChangeFocusListNotification.ID,
        PlayfieldChangeActiveNotification.ID,
        PlayfieldSetupTileObjectsBehaviourNotification.ID,
        PlayfieldZoneOfferNotification.ID,
        PlayfieldHarvestBuildingExecuteProduceOfferNotification.ID,
        PlayfieldHarvestBuildingCancelProduceOfferNotification.ID);

      this.mvc.ModelHandler.RemoveModelProxy<PlayfieldProxy> ();
    }

    #region Import/Export

    /// <summary>
    /// Precondition: the item must have a tile object definition. Throws InvalidOperationException
    /// when the placement check b() refuses the new position, and nothing is changed in that case.
    /// </summary>
    internal void TileObjectImport (TileObjectItem tileObjectItem, PlayfieldItem playfieldItem, int positionTileX, int positionTileZ, byte rotation, TileObjectItem replaceItem = null)
    {

      if (null == tileObjectItem)
      {
        throw new ArgumentNullException (Locale.PLAYFIELD_TILEOBJECTITEM_IS_NULL);
      } else if (!(tileObjectItem.Definition is TileObjectDefinition))
      {
        throw new ArgumentException (Locale.PLAYFIELD_TILEOBJECTITEM_IS_NO_TILEOBJECT);
      }

      // Find the target repository of the item, as the target playfield is 
      // normally in a different repository as the given tile object.
      RepositoryItem repositoryItem = null;
      // Without a user proxy repositoryItem stays null, so playfieldItem must be given and no
      // previous position is recorded.
      if (UserProxy != null)
      {
        // Takes the first entry from D() whose Contains accepts the item, or null when none does.
        repositoryItem = UserProxy.ItemManager.D ().FirstOrDefault (x => x.Contains (tileObjectItem));
      }

      // The as binds tighter than ??, so an explicit playfieldItem wins, and the repository is
      // used only when it is a PlayfieldItem; for example, with playfieldItem null and a
      // repository that is not a PlayfieldItem, p_Playfield is null and the method throws below.
      PlayfieldItem p_Playfield = playfieldItem ?? repositoryItem as PlayfieldItem;
      if (null == p_Playfield)
      {
        throw new NullReferenceException (Locale.PLAYFIELD_PLAYFIELDITEM_IS_NULL);
      }

      // Persist the previous position if there is any before applying the new position.
      lock (syncRoot)
      {
        // The placement check is given playfieldItem as passed, which can be null even when
        // p_Playfield was taken from the repository.
        bool changedPosition = tileObjectItem.b (playfieldItem, positionTileX, positionTileZ);
        if (changedPosition)
        {
          int? p_PrevTileX = null;
          int? p_PrevTileZ = null;
          byte? p_PrevRotation = null;

          // Previous values are read only when the item was found in a repository; otherwise all
          // three stay null and are passed that way to PlayfieldProxy.A.
          if (null != repositoryItem)
          {
            p_PrevTileX = tileObjectItem.h ();
            p_PrevTileZ = tileObjectItem.i ();
            p_PrevRotation = tileObjectItem.g ();
          }

          // The new coordinates and rotation are passed to the item before the repository switch
          // and before PlayfieldProxy.A, so both see the new values.
          tileObjectItem.a (positionTileX);
          tileObjectItem.b (positionTileZ);
          tileObjectItem.a (rotation);

          // IF the playfield of the tile object is different than its repositories playfield
          // changed its repository first.
          if (!p_Playfield.Equals (repositoryItem))
          {
            // Sent with Silent set, and while syncRoot is still held.
            this.mvc.GetController().SendNotification (new PlayerSwitchRepositoryNotification {
              Item = tileObjectItem,
              Target = p_Playfield,
              Silent = true
            });
          }

          // The value from r() is raised by one and cast to uint before being passed back through
          // b; for example, 4 becomes 5.
          tileObjectItem.b ((uint) (tileObjectItem.r () + 1));
          // Receives the target playfield, the item, the item being replaced (null when placing a
          // new one), the source repository and the previous position, which is all null when no
          // repository was found.
          PlayfieldProxy.A (p_Playfield, tileObjectItem, replaceItem, repositoryItem, p_PrevTileX, p_PrevTileZ, p_PrevRotation);
 
        } else
        {
          throw new InvalidOperationException (Locale.PLAYFIELD_TILEOBJECT_IS_NOT_PLACEABLE);
        }
      }
    }

    #endregion

    #region Offer Listener

    /// <summary>
    /// Called from offer placing on a new TileObject (TileObject.Placing)
    /// </summary>
    internal IEnumerable<TileObjectItem> TileObjectOffer (OfferItem offerItem, PlayfieldItem playfieldItem, int positionTileX, int positionTileZ, byte rotation)
    {
      // Filled only inside the callback; the list is returned as it stands when SendNotification
      // returns, so it holds whatever the callback had added by then.
      var created = new List<TileObjectItem> ();
      this.mvc.GetController().SendNotification (new OfferExecuteNotification {
        OfferItem = offerItem,
        Callback = delegate(bool success, IList<RootItem> items) {
          // Items that are not TileObjectItems are skipped. Each tile object first gets the
          // offer's invoices stored against it and is then imported at the same position and
          // rotation; an exception from TileObjectImport stops the loop.
          foreach (var item in items)
          {
            var tileObjectItem = item as TileObjectItem;
            if (null != tileObjectItem)
            {
              this.TileObjectStoreTrustAccount (tileObjectItem, offerItem);
              this.TileObjectImport (tileObjectItem, playfieldItem, positionTileX, positionTileZ, rotation, null);
              created.Add (tileObjectItem);
            }
          }
        }
      });
      return created;
    }

    /// <summary>
    /// Called from offer replacing an existing TileObject (TileObject.Replacing).
    /// </summary>
    internal TileObjectItem TileObjectOffer (OfferItem offerItem, PlayfieldItem playfieldItem, TileObjectItem replaceTileObject, bool isDowngrade)
    {

      // Only offers whose C() is exactly 1 are accepted; any other value throws before the offer
      // is executed.
      if (offerItem.C () != 1)
      {
        throw new ArgumentException (Locale.PLAYFIELD_TILEOBJECT_REPLACEOFFER_LOWER_POSITIONVALUE_ONLY);
      }

      TileObjectItem created = null;
      this.mvc.GetController().SendNotification (new OfferExecuteNotification {
        OfferItem = offerItem,
        Callback = delegate(bool success, IList<RootItem> items) {
          // Only the first returned item is used; if it is not a TileObjectItem, nothing is
          // removed and created stays null.
          TileObjectItem tileObjectItem = items[0] as TileObjectItem;
          if (null != tileObjectItem)
          {

                  // Delete the old TileObject via
            // TileObject.Removing first 
                  this.TileObjectRemove (replaceTileObject);

                  // On an upgrade, the old object and the new item are linked both ways: the new
                  // item lists the old one as upgraded from, and the old one lists the new item as its upgrade. A
                  // downgrade leaves no such link.
                  if (!isDowngrade)
              {
                tileObjectItem.T ().AddItem (replaceTileObject);
                replaceTileObject.B ().AddItem (tileObjectItem);
              }

                  // Create the new TileObject from the Offer as on TileObject.Placing
                  this.TileObjectStoreTrustAccount (tileObjectItem, offerItem);
                  // The new item takes the old item's h, i and g values, read after
                  // TileObjectRemove has run, and the old item is passed as replaceItem so
                  // PlayfieldProxy.A receives both.
                  this.TileObjectImport (tileObjectItem, playfieldItem, replaceTileObject.h (), replaceTileObject.i (), replaceTileObject.g (), replaceTileObject);

                  created = tileObjectItem;
                }
              }
            });
      // Null unless the callback ran before SendNotification returned and its first item was a
      // TileObjectItem.
      return created;
    }

    /// <summary>
    /// CLears the trust account of an TileObject.
    /// </summary>
    internal void StopOffer (TileObjectItem tileObjectItem)
    {
      this.mvc.GetController().SendNotification (new PlayerTrustAccountClearNotification {
        ParentItem = tileObjectItem
      });
    }

    /// <summary>
    /// Deletes a TileObject and its Widgets after the TileObject was removed from its Playfield.
    /// </summary>
    internal void TileObjectRemove (TileObjectItem tileObjectItem)
    {

      if (null == tileObjectItem)
      {
        throw new ArgumentNullException (Locale.PLAYFIELD_TILEOBJECTITEM_IS_NULL);
      }

      // The steps run in this order: unregister the behaviour, remove the item from the
      // repositories, debit the item, then debit its widgets.
      this.mvc.GetController().SendNotification (new BehaviourUnregisterTileObjectNotification {
        TileObjectItem = tileObjectItem
      });

          // Make sure the repositories are aware of it __before__ the PlayerDebit removes its index
      this.mvc.GetController().SendNotification (new PlayerRemoveFromRepositoriesNotification {
        Item = tileObjectItem,
        Silent = true
      });

      // Like the repository removal, this debit is sent silently.
      this.mvc.GetController().SendNotification (new PlayerDebitSingleNotification {
        ItemId = tileObjectItem.Id,
        Silent = true
      });

      // Widgets are found by WidgetOwnerItemId, which PlayfieldTileObjectWidgetOffer sets to the
      // owner's Id. ToList copies the matches before the loop, so the loop does not enumerate n()
      // while the debit notifications are sent.
      foreach (WidgetItem widget in ((Life.Model.Data.EntityItemBase) tileObjectItem).Manager.n ().Where (x => x.WidgetOwnerItemId == tileObjectItem.Id).ToList ())
      {
        this.mvc.GetController().SendNotification (new PlayerDebitSingleNotification {
          ItemId = widget.Id,
          Silent = true
        });
      }
    }

    /// <summary>
    /// Executes a zone offer and returns the PlayfieldZoneItems it created.
    /// </summary>
    internal IEnumerable<PlayfieldZoneItem> PlayfieldZoneOffer (OfferItem offerItem, PlayfieldItem playfieldItem)
    {

      var created = new List<PlayfieldZoneItem> ();
      this.mvc.GetController().SendNotification (new OfferExecuteNotification {
        OfferItem = offerItem,
        Callback = delegate(bool success, IList<RootItem> items) {
          // Keeps only PlayfieldZoneItems from the offer's results; no behaviour is registered for
          // them here.
          for (int i = 0; i < items.Count; i++)
          {

            var zeroItem = items[i] as PlayfieldZoneItem;
            if (null != zeroItem)
            {
              created.Add (zeroItem);
            }
          }
        }
      });
      return created;
    }

    /// <summary>
    /// Reinitializes the behaviour of every TileObject on the user's playfields.
    /// </summary>
    internal void RegenerateHarvestBuilding ()
    {

      // Does nothing without a user proxy.
      if (UserProxy != null)
      {
        foreach (var playfield in UserProxy.ItemManager.g ())
        {
          foreach (var item in playfield.EnumerateStock ())
          {
            // Every TileObjectItem in each playfield's stock is run through
            // TileObjectOfferBehaviour again, not only harvest buildings; other stock items are
            // skipped.
            var tileObjectItem = item as TileObjectItem;
            if (null != tileObjectItem)
            {
              this.TileObjectOfferBehaviour (tileObjectItem);
            }
          }
        }
      }
    }

    internal void PlayfieldHarvestBuildingProduceOffer (OfferItem offerItem, HarvestBuildingItem parentHarvestBuildingItem, HarvestBuildingItem producer = null)
    {

      Assertion.AssertNotNull (offerItem, Locale.PLAYFIELD_BUILDINGOFFERITEM_IS_NULL);
      Assertion.AssertNotNull (parentHarvestBuildingItem, Locale.PLAYFIELD_HARVESTBUILDINGITEM_IS_NULL);

      // When no producer is passed, the parent building is both the event's producer and its
      // actor.
      producer = producer ?? parentHarvestBuildingItem;

      if (offerItem.Definition.Family != Family.OfferProduce)
      {
        throw new ArgumentException (string.Format (Locale.PLAYFIELD_BUILDINGOFFERITEM_WRONG_FAMILY, offerItem.Definition.Family));
      } else
      {
        // The offer passes only when some value in the parent's A(Family.OfferProduce) result
        // contains offerItem.e(); otherwise the method throws before anything is executed.
        if (!parentHarvestBuildingItem.A (Family.OfferProduce).Values.Any (x => x.Contains (offerItem.e ())))
        {
          throw new InvalidOperationException (Locale.PLAYFIELD_BUILDINGOFFERITEM_WRONG_DEFINTION);
        }
      }

      this.mvc.GetController().SendNotification (new OfferExecuteNotification {
        OfferItem = offerItem,
        Callback = delegate(bool success, IList<RootItem> items) {
          // On failure nothing is sent, so the behaviour is not told to start producing.
          if (success)
          {
                // Positively tell its Behaviour to start Producing
                this.mvc.GetController().SendNotification (new BehaviourFireEventRegisteredNotification {
              BehaviourTreeEvent = new PlayfieldStartProductionEvent (producer),
              BehaviourActor = parentHarvestBuildingItem
            });
          }
        }
      });
    }

    /// <summary>
    /// Places a TileObjects Widget to it (PlayfieldObject.Watching)
    /// </summary>
    internal void PlayfieldTileObjectWidgetOffer (OfferItem offerItem, TileObjectItem parentTileObjectItem)
    {

      Assertion.AssertNotNull (offerItem, Locale.PLAYFIELD_BUILDINGOFFERITEM_IS_NULL);
      Assertion.AssertNotNull (parentTileObjectItem, Locale.PLAYFIELD_TILEOBJECTITEM_IS_NULL);

      if (offerItem.Definition.Family != Family.OfferShop)
      {
        throw new ArgumentException (string.Format (Locale.PLAYFIELD_WIDGET_OFFER_HAS_WRONG_FAMILY, offerItem.Definition.Family));
      }

      // The parent is passed as the offer's Owner.
      this.mvc.GetController().SendNotification (new OfferExecuteNotification {
        OfferItem = offerItem,
        Owner = parentTileObjectItem,
        Callback = delegate(bool success, IList<RootItem> items) {
          if (success)
          {
            // On success each returned WidgetItem is tagged with the parent's Id, and
            // TileObjectRemove relies on this tag to debit the widgets along with their owner;
            // items that are not widgets are left untouched.
            foreach (var item in items.Where (x => x is WidgetItem))
            {
              ((item as WidgetItem)).WidgetOwnerItemId = parentTileObjectItem.Id;
            }
          }
        }
      });
    }

    /// <summary>
    /// Removes a TileObjects widget
    /// </summary>
    internal void TileObjectWidgetRemove (OfferItem offerItem, TileObjectItem parentTileObjectItem, WidgetItem widgetItem)
    {

      Assertion.AssertNotNull (offerItem, Locale.PLAYFIELD_BUILDINGOFFERITEM_IS_NULL);
      Assertion.AssertNotNull (parentTileObjectItem, Locale.PLAYFIELD_TILEOBJECTITEM_IS_NULL);
      Assertion.AssertNotNull (widgetItem, Locale.PLAYFIELD_WIDGETITEM_IS_NULL);

      // Only OfferDestruct offers may remove a widget, and the widget is debited only when the
      // offer succeeds.
      if (offerItem.Definition.Family != Family.OfferDestruct)
      {
        throw new ArgumentException (string.Format (Locale.PLAYFIELD_WIDGET_REMOVE_HAS_WRONG_FAMILY, offerItem.Definition.Family));
      }

      this.mvc.GetController().SendNotification (new OfferExecuteNotification {
        OfferItem = offerItem,
        Owner = parentTileObjectItem,
        Callback = delegate(bool success, IList<RootItem> items) {
          if (success)
          {
            this.mvc.GetController().SendNotification (new PlayerDebitSingleNotification {
              ItemId = widgetItem.Id,
            });
          }
        }
      });
    }

    /// <summary>
    /// Stores the invoices of an offer in the trust account of a TileObject.
    /// </summary>
    private void TileObjectStoreTrustAccount (TileObjectItem tileObjectItem, OfferItem offerItem)
    {
      // Both offer paths call this before TileObjectImport, so the invoices are attached before
      // placement; StopOffer sends the matching clear notification.
      this.mvc.GetController().SendNotification (new PlayerTrustAccountStoreNotification {
        Invoices = offerItem.Invoices,
        ParentItem = tileObjectItem
      });
    }

    #endregion

    #region Behaviours

    /// <summary>
    /// (Re)initializes a TileObject's behaviour (PlayfieldItem.RegenerateData)
    /// </summary>
    internal void TileObjectOfferBehaviour (TileObjectItem tileObjectItem)
    {

      // Stays null only for a HarvestBuildingItem whose family is none of those checked below; in
      // that case nothing is reinitialized or registered.
      TileObjectBehaviourBase behaviour = null;
      Family tileFamily = tileObjectItem.Definition.Family;

      // The item's type picks the branch first: a HarvestBuildingItem is matched only against
      // harvest families, and any other item only against the idle, street and site families.
      HarvestBuildingItem tileHarvestBuilding = tileObjectItem as HarvestBuildingItem;
      if (null != tileHarvestBuilding)
      {
        if (tileFamily == Family.HarvestBuildingHardcurrency)
        {
          behaviour = defaultSuperIndustrialBehaviour;
        } else if (tileFamily == Family.HarvestBuildingSoftcurrency)
        {
          behaviour = defaultIndustrialBehaviour;
        } else if (tileFamily == Family.HarvestBuildingMaterials || tileFamily == Family.HarvestBuildingPlants)
        {
          behaviour = defaultProductionBehaviour;
        } else if (tileFamily == Family.HarvestBuildingMonster)
        {
          behaviour = defaultMonsterBehaviour;
        } else if (tileFamily == Family.HarvestBuildingPlantDecay)
        {
          behaviour = defaultProductionDecayBehaviour;
        } else if (tileFamily == Family.HarvestBuildingCrafting)
        {
          behaviour = defaultCraftingBehaviour;
        }
      } else
      {
        if (tileFamily == Family.IdleBuildingEnvironmentDefault)
        {
          behaviour = defaultEnvironmentBehaviour;
        } else if (tileFamily == Family.StreetBasic || tileFamily == Family.IdleBuildingDecorations)
        {
          behaviour = defaultDecorationBehaviour;
        } else if (tileFamily == Family.IdleBuildingMainBuilding)
        {
          // Main buildings are split by definition name: the default main building name gets the
          // decoration behaviour, the editable one its own behaviour, and any other name the
          // default main building behaviour.
          if (tileObjectItem.Definition.Name == Locale.PLAYFIELD_DEFAULT_MANBUILDING_NAME)
          {
            behaviour = defaultDecorationBehaviour;
          } else if (tileObjectItem.Definition.Name == Locale.PLAYFIELD_EDITABLE_MAINBUILDING_DEFINITION_NAME)
          {
            behaviour = editableMainBuildingBehaviour;
          } else
          {
            behaviour = defaultMainBuildingBehaviour;
          }
        } else if (tileFamily == Family.IdleBuildingQuestBuildingDefault)
        {
          // A quest building whose definition name equals PLAYFIELD_BUILDINGSITE_FOLDER_NAME is
          // treated as a building site.
          if (tileObjectItem.Definition.Name == Locale.PLAYFIELD_BUILDINGSITE_FOLDER_NAME)
          {
            behaviour = defaultBuildingSiteBehaviour;
          } else
          {
            behaviour = defaultQuestBuildingBehaviour;
          }
        } else if (tileFamily == Family.IdleBuildingQuestBuildingStatic)
        {
          behaviour = defaultQuestBuildingStaticBehaviour;
        } else if (tileFamily == Family.TileObjectBuildingSites)
        {
          behaviour = defaultBuildingSiteBehaviour;
        } else if (tileFamily == Family.TileObjectBuildingSiteStatic)
        {
          behaviour = defaultBuildingSiteStaticBehaviour;
        } else if (tileFamily == Family.IdleBuildingPatch || tileFamily == Family.IdleBuildingPatchRefresh)
        {
          // patches behave like building sites
          behaviour = defaultBuildingSiteBehaviour;
        }
        else
        {
          // Any other non-harvest family falls back to the dungeon behaviour, so every non-harvest
          // item gets a behaviour.
          behaviour = defaultDungeonBuildingBehaviour;
        }
      }

      if (behaviour != null)
      {
        // The shared instance is reinitialized with the current controller before each
        // registration.
        behaviour.Reinitialize (this.mvc.GetController());
        this.mvc.GetController().SendNotification (new BehaviourRegisterTileObjectNotification {
          TileObjectItem = tileObjectItem,
          Behaviour = behaviour
        });
      }
    }

    /// <summary>
    /// Registers a PlayfieldZoneItem to behave (PlayfieldModule.TileObjectOfferBehaviour)
    /// </summary>
    internal void TileObjectOfferBehaviour (PlayfieldZoneItem playfieldZoneItem)
    {
      // Unlike tile objects, each zone gets a new behaviour instance, with Controller set before
      // it is registered.
      PlayfieldZoneBehaviourBase behaviour = new PlayfieldZoneDefaultBehaviour ();
      behaviour.Controller = this.mvc.GetController();
      this.mvc.GetController().SendNotification (new BehaviourRegisterPlayfieldZoneNotification {
        PlayfieldZoneItem = playfieldZoneItem,
        Behaviour = behaviour
      });

    }

    #endregion
  }
}
