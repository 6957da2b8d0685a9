/*
 * Loads a prompt dialogue: after the base load, it hides the item prefab, gives each
 * DialogueInfoIconContainerBase found under the dialogue (inactive ones included) the icon asset
 * name, and queues those containers in PendingLoadContent.
 */
using System.Collections.Generic;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using Life.Unity.Application;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract partial class DialoguePromptBase : DialogueBase, IUnityPromptProcessor
	{
		public UIRepositionGrid ItemsGrid;
		public GameObject ItemPrefab;
		private string iconAsset = string.Empty;

		public override void Load(UnityViewProxy proxy)
		{
			base.Load(proxy);

			//Hide first item
			if (null != ItemPrefab)
			{
				// The prefab is hidden so that the template does not show among the grid items.
				UnityUIHelper.HidePrefabs(new GameObject[] { ItemPrefab });
			}

			//Set icons
			LifeViewMonoBehaviour.DialogueInfoIconContainerBase[] components = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueInfoIconContainerBase>(gameObject, true);
			foreach (LifeViewMonoBehaviour.DialogueInfoIconContainerBase component in components)
			{
				component.Init(iconAsset);
			}

			// The icon containers are added to PendingLoadContent on each call, with no duplicate
			// check.
			PendingLoadContent.AddRange(components);
		}
	}
}
