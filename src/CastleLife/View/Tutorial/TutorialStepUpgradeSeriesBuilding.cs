using System;
using Common.Linq;
using Life.Model;

namespace CastleLife.View.Tutorial {
	/// <summary>
	/// "tileObjectA" 타일 오브젝트들을 단계적으로 건설 or 업그레이시키는데 사용된다.
	/// </summary>
	internal sealed class TutorialStepUpgradeSeriesBuilding : TutorialStepBase {
		readonly TargetDefinitionId[] definitionIds;

		// "tileObjectA" 타일 오브젝트의 개수만큼 (타일 오브젝트 업그레이드 or 건설)이 진행됨.
		int index;
		// 건설 or 업그레이드 할 타일 오브젝트
		TargetDefinitionId currentTileObjectDefinitionId;
		// 건설 or 업그레이드 카드 이펙트가 출력될 타일 오브젝트
		TargetDefinitionId targetTileObjectDefinitionId;


		internal TutorialStepUpgradeSeriesBuilding(TutorialMediator tutorial, params TargetDefinitionId[] definitionIds) : base(tutorial) {
			// At least two ids are required, because Start pairs each entry with the one after it.
			if(definitionIds.Length <= 1)
				throw new ArgumentException(nameof(definitionIds));

			this.definitionIds = definitionIds;
		}

		internal override void A() {
			// 배열의 가장 마지막은 최종적으로 업그레이드 될 타일 오브젝트이다.
			// "tileObjectA" 타일 오브젝트의 개수만큼 (타일 오브젝트 업그레이드 or 건설)이 진행된다.
			index = definitionIds.Length - 1;
			// Walks backward from the last pair until the lower entry exists in the player's
			// castle, so the card effect lands on the next structure the player can build. If none
			// is found, index reaches 0 and the first pair, definitionIds[0] and definitionIds[1],
			// is used.
			while(index != 0) {
				targetTileObjectDefinitionId = definitionIds[index];
				currentTileObjectDefinitionId = definitionIds[--index];
				// 배열에 있는 타일 오브젝트가 현재 플레이어의 성 안에는 존재하지 않는 경우, 다른 타일 오브젝트에 건설 or 업그레이드 효과가 출력되도록 함.
				if(null != gameItemCollectionProxy.G().C((uint)currentTileObjectDefinitionId))
					break;
			}

			// 타일 오브젝트가 건설 or 업그레이드 할 수 있는지 알려준다.
			EntitySpawnEffector();

			// 가격을 보여줌
			ApplicationViewMonoBehaviour.TutorialConditionBase.a((uint)currentTileObjectDefinitionId);
			// Enables the upgrade button section of the info popup while the price is shown.
			ApplicationViewMonoBehaviour.TutorialConditionBase.A(new ApplicationViewMonoBehaviour.TutorialConditionBase.UISection[] {
				ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupUpgradeButton,
			});
		}

		internal override void a() {
		}

		// 타일 오브젝트가 건설 or 업그레이드 할 수 있는지 알려준다.
		void EntitySpawnEffector() {
			// Only items that are already built and not busy get the effect.
			var items = gameItemCollectionProxy.G().GetItemsFromDefinition((uint)currentTileObjectDefinitionId);
			var productItems = items.Where(item => item.State == TileObjectViewState.Producing
												|| item.State == TileObjectViewState.Idle
												|| item.State == TileObjectViewState.WaitForHarvestHalf
												|| item.State == TileObjectViewState.WaitForHarvestFull);
			AddMarkerIcon(true, productItems.ToArray());
		}

		// 타일 오브젝트 아이템의 Effect를 On/Off 시킴
		internal void PlayfieldTileObjectViewStateChanged(PlayfieldTileObjectViewStateChangedNotification data) {
			// 가격정보를 확인해야 할 타일 오브젝트의 상태가 바뀜
			if(data.TileObjectItem.Definition.Id == (uint)currentTileObjectDefinitionId) {
				// These are the same four states EntitySpawnEffector filters on. Keep both lists
				// in step, or an item's highlight will flicker on and off.
				if(data.TileObjectItem.State == TileObjectViewState.Idle ||
					data.TileObjectItem.State == TileObjectViewState.Producing ||
					data.TileObjectItem.State == TileObjectViewState.WaitForHarvestHalf ||
					data.TileObjectItem.State == TileObjectViewState.WaitForHarvestFull) {
					AddMarkerIcon(true, data.TileObjectItem);
				} else {
					AddMarkerIcon(false, data.TileObjectItem);
				}
			}
			// 건설 or 업그레이드 카드가 출력될 타일 오브젝트의 상태가 바뀜
			else if(data.TileObjectItem.Definition.Id == (uint)targetTileObjectDefinitionId) {
				// 건설 or 업그레이드가 되기 시작했을 때 가격표시와 효과를 끔
				if(data.TileObjectItem.State == TileObjectViewState.Constructing) {
					// Price display and effects are turned off as soon as construction begins,
					// before the building finishes.
					ApplicationViewMonoBehaviour.TutorialConditionBase.a();
					TileObjectItemEffectDelegation();
				}
				// 건설되어있을 때 다음 타일 오브젝트로 진행
				else if(data.TileObjectItem.State == TileObjectViewState.Idle ||
						 data.TileObjectItem.State == TileObjectViewState.Producing ||
						 data.TileObjectItem.State == TileObjectViewState.WaitForHarvestHalf ||
						 data.TileObjectItem.State == TileObjectViewState.WaitForHarvestFull) {
					// Re-running Start re-scans from the end of the array. The just-finished
					// target now exists, so the step moves one link up the chain.
					A();
				}
			}
		}

		void TileObjectItemEffectDelegation() {
			var items = gameItemCollectionProxy.G().GetItemsFromDefinition((uint)currentTileObjectDefinitionId);
			AddMarkerIcon(false, items.ToArray());
		}
	}
}
