/*
 * On every enable, builds a fresh container from ContainerPrefab under this object and moves
 * IconObject into it at zero local position, made pixel-perfect.
 */
using Life.Unity.Utility;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class WidgetTutorialHighlightIconBase : MonoBehaviour {
		public GameObject ContainerPrefab;
		public GameObject IconObject;

		GameObject container;

		void OnEnable() {
			// Detaching the icon first keeps it from being destroyed along with the old container.
			IconObject.transform.parent = null;
			if( null != container ) {
				GameObject.Destroy( container );
			}
			this.Init();
		}

		void Init() {
			container = NGUITools.AddChild( gameObject, GameObject.Instantiate<GameObject>( ContainerPrefab ) );
			IconObject.transform.parent = container.transform;
			IconObject.transform.localPosition = Vector3.zero;
			container.transform.parent = transform;
			container.transform.localPosition = Vector3.zero;

			UnityUIHelper.MakePixelPerfect( IconObject.transform );
		}
	}
}
