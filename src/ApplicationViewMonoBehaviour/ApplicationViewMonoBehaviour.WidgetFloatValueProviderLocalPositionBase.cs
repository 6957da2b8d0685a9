/*
 * Watches one local-position axis of Source each frame and raises PositionValueChanged when it
 * moves. The new and old values are passed mapped as BaseValue + value * Multiplier. With
 * BaseValue 2 and Multiplier 0.5, a y move from 4 to 6 reaches handlers as (5, 4).
 */
using Common.Math;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class WidgetFloatValueProviderLocalPositionBase : MonoBehaviour {
		public enum PositionValueEnum {
			X,
			Y,
			Z
		}

		public delegate void ValueChangedDelegate( float newValue, float oldValue );

		public Transform Source;
		public PositionValueEnum PositionValue;
		public float BaseValue;
		public float Multiplier = 1.0f;

		/// <summary>
		/// The raw axis value from the last change, before mapping.
		/// </summary>
		float lastValue;

		ValueChangedDelegate ValueChanged;

		// Add events
		public event ValueChangedDelegate PositionValueChanged {
			add {
				this.ValueChanged += value;
			}
			remove {
				this.ValueChanged -= value;
			}
		}

		// Evaluation functions
		float MultipliedOffsetRelativeMatrix {
			get {
				return MultipliedOffset( this.lastValue );
			}
		}

		// Functions targeting positions
		float RelativeTransformPosition {
			get {
				switch( PositionValue ) {
				case PositionValueEnum.X:
					return Source.localPosition.x;
				case PositionValueEnum.Y:
					return Source.localPosition.y;
				default:
					return Source.localPosition.z;
				}
			}
		}

		void Start() {
			// Seeding here means the starting position raises no event.
			this.lastValue = this.RelativeTransformPosition;
		}

		void Update() {
			var currentValue = this.RelativeTransformPosition;
			if( false == ( MathFunctions.AreEqual( this.lastValue, currentValue ) ) ) {
				this.InvokeValueChanged( this.lastValue, currentValue );
				this.lastValue = currentValue;
			}
		}

		void InvokeValueChanged( float oldValue, float newValue ) {
			// Copied to a local so that the null check and the call see the same delegate.
			var valueChanged = this.ValueChanged;
			if( null != valueChanged ) {
				valueChanged.Invoke( MultipliedOffset( newValue ), MultipliedOffset( oldValue ) );
			}
		}

		// Helper
		float MultipliedOffset( float value ) {
			return this.BaseValue + value * this.Multiplier;
		}
	}
}
