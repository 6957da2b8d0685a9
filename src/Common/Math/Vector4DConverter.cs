/*
 * Vector4DConverter lets component-model tools such as property grids show a Vector4D as an
 * expandable object and edit it as text. ToString writes the text form and Vector4D.Parse reads it
 * back, and a fixed list of standard values is offered.
 */
namespace Common.Math {
	public class Vector4DConverter : System.ComponentModel.ExpandableObjectConverter {
		public Vector4DConverter() {}

		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType) {
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}
		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType) {
			if (destinationType == typeof(string)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}
		/// <summary>
		/// A Vector4D becomes text through its own ToString. Any other value or target type goes to
		/// the base converter.
		/// </summary>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
			if (destinationType == typeof(string) && value is Vector4D) {
				return ((Vector4D)value).ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		/// <summary>
		/// value must be non-null, because GetType is called on it before any check. Strings go to
		/// Vector4D.Parse.
		/// </summary>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			if (value.GetType() == typeof(string)) {
				return Vector4D.Parse((string)value);
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context) {
			return true;
		}
		/// <summary>
		/// The list offers the zero vector and the four unit axes. Exclusivity is not overridden,
		/// so values outside this list stay allowed.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context) {
			System.ComponentModel.TypeConverter.StandardValuesCollection standardValues = new System.ComponentModel.TypeConverter.StandardValuesCollection(new object[]{Vector4D.Zero, Vector4D.XAxis, Vector4D.YAxis, Vector4D.ZAxis, Vector4D.WAxis});
			return standardValues;
		}
	}
}
