/*
 * Follows a float value provider. Each value it reports is written into every axis of this local
 * position whose Ignore flag is false, so with no flag set, x, y and z all equal the new value.
 */
using UnityEngine;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class WidgetLocalPositionSetterFromFloatValueBase : MonoBehaviour {
		public WidgetFloatValueProviderLocalPositionBase Source;

		public bool IgnoreX;
		public bool IgnoreY;
		public bool IgnoreZ;

		void Start() {
			this.Source.PositionValueChanged += this.SetterFromSource;
		}

		void SetterFromSource( float newValue, float oldValue ) {
			var transformPosition = transform.localPosition;
			if( false == IgnoreX ) {
				transformPosition.x = newValue;
			}
			if( false == IgnoreY ) {
				transformPosition.y = newValue;
			}
			if( false == IgnoreZ ) {
				transformPosition.z = newValue;
			}
			transform.localPosition = transformPosition;
		}
	}
}
