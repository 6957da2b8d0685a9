/*
 * Runs a Halloween event on the playfield. On registration it asks the controller to create the
 * event characters and builds a view component that loads and walks them. Campaign, tile object
 * and view-start notifications call TryToSpawnCharacters. That method starts the characters when
 * their definition's requirements hold, and it tears everything down for good once they stop
 * holding. While the event runs, a per-frame update repeats ghost icon effects on selected tile
 * objects. characterItems and affectedRequiredDefinitions stay empty until the create callback
 * runs, and until then the spawn logic does nothing.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Math;
using Common.Mvc;
using Common.Navigation;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed partial class HalloweenEventMediator : UnityMediator<HalloweenEventMediator>
	{
		/// <summary>
		/// Builds the view component for this mediator; it is only invoked in OnRegister, so
		/// viewComponent stays null and notifications are ignored until then.
		/// </summary>
		private readonly Func<IUnityModuleMediator, UnityHalloweenEventViewComponent> citizenComponentDelegate;

		/// <summary>
		/// Definitions that the character requirements observe; a state change of a tile object
		/// with one of these definitions may change whether characters can spawn. Filled in
		/// OnCharacterItemsCreated.
		/// </summary>
		private readonly List<RootDefinition> affectedRequiredDefinitions = new List<RootDefinition>();

		/// <summary>
		/// Characters returned by the controller; while this is empty, TryToSpawnCharacters returns
		/// early.
		/// </summary>
		private readonly List<CharacterItem> characterItems = new List<CharacterItem>();

		/// <summary>
		/// Thirty seconds in ticks (30 × 10,000,000 = 300,000,000), added to ModelProxy.a() to
		/// schedule the next ghost effect.
		/// </summary>
		private readonly long spawnGhostDelay = TimeSpan.FromSeconds(30.0).Ticks;

		/// <summary>
		/// Gates the effect loop in OnUpdate; set on spawn and by SpawnGhostIconEffects, cleared on
		/// teardown.
		/// </summary>
		private bool spawnGhostEffectLoopEnabled;

		private long spawnGhostEffectTime;

		private UnityHalloweenEventViewComponent viewComponent;

		private UpdateHandler updateHandler;

		/// <summary>
		/// Set once when the event ends; from then on TryToSpawnCharacters and CanHaveSpawnEvents
		/// do nothing.
		/// </summary>
		private bool isFinished;

		public HalloweenEventMediator(Func<IUnityModuleMediator, UnityHalloweenEventViewComponent> citizenComponentDelegate, UpdateHandler updateHandler)
		{
			this.citizenComponentDelegate = citizenComponentDelegate;
			this.updateHandler = updateHandler;
		}

		public override void RegisterNotificationInterests()
		{
			base.GetView().RegisterMediator(this, new string[]
			{
				PlayfieldTileObjectViewStateChangedNotification.ID,
				UserUpdateManagerEntryNotification.ID,
				UserUpdateItemValueNotification.ID,
				ViewStartedNotification.ID
			});
		}

		/// <summary>
		/// Nothing is handled before OnRegister creates the view component, or after the event has
		/// finished and the component was set to null.
		/// </summary>
		public override void HandleNotification(IViewNotification notification)
		{
			if (viewComponent == null)
			{
				return;
			}
			// A campaign change may change whether the requirements hold, so spawning is
			// rechecked. This check stands apart from the else-if chain below.
			if (UserUpdateManagerEntryNotification.ID == notification.GetID() && (notification as UserUpdateManagerEntryNotification).AffectedItemTypes.Contains(typeof(CampaignItem)))
			{
				TryToSpawnCharacters();
			}
			if (PlayfieldTileObjectViewStateChangedNotification.ID == notification.GetID())
			{
				PlayfieldTileObjectViewStateChangedNotification playfieldTileObjectViewStateChangedNotification = notification as PlayfieldTileObjectViewStateChangedNotification;
				// Only tile objects whose definition a requirement observes matter here; ghost
				// effects fire at once before spawning is rechecked.
				if (affectedRequiredDefinitions.Contains((RootDefinition)playfieldTileObjectViewStateChangedNotification.TileObjectItem.GetDefinition()))
				{
					if (CanHaveSpawnEvents())
					{
						SpawnGhostIconEffects();
					}
					TryToSpawnCharacters();
				}
			}
			else if (UserUpdateItemValueNotification.ID == notification.GetID() && (notification as UserUpdateItemValueNotification).AffectedItemTypes.Contains(typeof(PlayfieldItem)))
			{
				// Playfield changes may alter the streets, so the walking paths are rebuilt.
				viewComponent.RequestUpdatePaths();
			}
			else if (ViewStartedNotification.ID == notification.GetID())
			{
				TryToSpawnCharacters();
			}
		}

		/// <summary>
		/// Requests as many characters as the definition's Limit. The event logic waits for
		/// OnCharacterItemsCreated to fill characterItems.
		/// </summary>
		public override void OnRegister()
		{
			// Character definition 8271 is requested Limit times; for example, a Limit of 3 sends
			// three copies of the same definition.
			int characterAmount = base.Facade.Definitions.Characters.Get(8271u).Limit;
			CharacterDefinition characterDefinition = base.Facade.Definitions.Characters.Get(8271u);
			List<CharacterDefinition> definitions = new List<CharacterDefinition>(characterAmount);
			for (int i = 0; i < characterAmount; i++)
			{
				definitions.Add(characterDefinition);
			}
			base.GetController().SendNotification(new CharacterCreateListNotification
			{
				Definitions = definitions,
				Callback = OnCharacterItemsCreated
			});
			// Assigning viewComponent here is what lets HandleNotification start processing;
			// CreateSpawnPoints then loads one witch asset ahead of spawning.
			viewComponent = citizenComponentDelegate(this);
			viewComponent.CreateSpawnPoints();
		}

		private void TryToSpawnCharacters()
		{
			if (isFinished || 0 >= characterItems.Count)
			{
				return;
			}
			bool canSpawn = CanSpawnCharacters();
			// Spawned and no longer allowed leads to teardown, while not spawned and allowed leads
			// to start. The other two combinations change nothing.
			if (viewComponent.IsCharactersSpawned)
			{
				if (!canSpawn)
				{
					// Teardown is final: both updates are unregistered, the component is disposed
					// and nulled, and all four interests are removed, so neither this method nor
					// HandleNotification acts again.
					updateHandler.Unregister(OnUpdate);
					updateHandler.Unregister(viewComponent.Update);
					viewComponent.Dispose();
					viewComponent = null;
					base.GetView().RemoveNotification(PlayfieldTileObjectViewStateChangedNotification.ID, this);
					base.GetView().RemoveNotification(UserUpdateManagerEntryNotification.ID, this);
					base.GetView().RemoveNotification(UserUpdateItemValueNotification.ID, this);
					base.GetView().RemoveNotification(ViewStartedNotification.ID, this);
					spawnGhostEffectLoopEnabled = false;
					isFinished = true;
				}
			}
			else if (canSpawn)
			{
				// CreateItems marks the characters spawned and loads two more witch assets, so the
				// following RequestUpdatePaths really rebuilds the map.
				updateHandler.Register(OnUpdate);
				updateHandler.Register(viewComponent.Update);
				viewComponent.CreateItems();
				viewComponent.RequestUpdatePaths();
				spawnGhostEffectLoopEnabled = CanHaveSpawnEvents();
			}
		}

		private void OnUpdate(float deltaTime)
		{
			// Fires once ModelProxy.a() passes the scheduled time; SpawnGhostIconEffects then
			// moves that time 30 seconds' worth of ticks ahead.
			if (spawnGhostEffectLoopEnabled && spawnGhostEffectTime < base.Facade.ModelProxy.a())
			{
				SpawnGhostIconEffects();
			}
		}

		private bool CanSpawnCharacters()
		{
			// All created characters share definition 8271, so the first stands for all. Callers
			// reach this only after characterItems is filled.
			CharacterItem characterItem = characterItems.First();
			return characterItem.Definition.A(base.Facade.ModelProxy, new Family[0]);
		}

		private bool CanHaveSpawnEvents()
		{
			return !isFinished && CanSpawnCharacters();
		}

		private void SpawnGhostIconEffects()
		{
			// Turning the loop on here lets effects keep repeating after a tile-triggered burst.
			spawnGhostEffectLoopEnabled = true;
			PlayfieldItem playfield = base.GetProxy<PlayfieldProxy>().Playfield;
			IEnumerable<TileObjectItem> tileObjects = playfield.EnumerateStock().Cast<TileObjectItem>();
			// Only tile objects with definition id 8131 or 8124 get a one-shot ghost icon.
			foreach (TileObjectItem item in tileObjects.Where(t => ((EntityDefinitionBase)t.GetDefinition()).Id == 8131u || ((EntityDefinitionBase)t.GetDefinition()).Id == 8124u))
			{
				base.GetView().NotifyObservers(new UnityIngameIconOneShotItemNotification
				{
					Item = item,
					Asset = "halloween_ghost_1",
					Offset = Vector3F.Zero
				});
			}
			spawnGhostEffectTime = base.Facade.ModelProxy.a() + spawnGhostDelay;
		}

		private void OnCharacterItemsCreated(ICollection<CharacterItem> items)
		{
			// Characters are appended first. Then the observed definitions of each requirement of
			// the first character's definition are collected, keeping any duplicates across
			// requirements.
			foreach (CharacterItem item in items)
			{
				characterItems.Add(item);
			}
			CharacterItem characterItem = items.First();
			ICollection<RequirementDefinition> requirements = characterItem.Definition.Requirements;
			foreach (ICollection<RootDefinition> definitions in requirements.Select(r => r.ObserveDefinitions))
			{
				affectedRequiredDefinitions.AddRange(definitions);
			}
		}
	}
}
