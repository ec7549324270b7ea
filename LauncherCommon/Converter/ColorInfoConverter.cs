/*
 * Maps an enum value to the brush in the ColorInfoAttribute on its member, for WPF bindings. A
 * null value gives DependencyProperty.UnsetValue. A member without the attribute gives a black
 * brush. ConvertBack turns the bound value back into the target enum type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using LauncherCommon.Attributes;

namespace LauncherCommon.Converter
{
	public class ColorInfoConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value != null ? GetColor((Enum)value) : DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Enum.ToObject(targetType, value);
		}

		private static SolidColorBrush GetColor(Enum value)
		{
			// A flags combination such as "A, B" names no single member, so the lookup is empty
			// and the next check returns black.
			var member = value.GetType().GetMember(value.ToString());
			if (member.Length == 0)
				return new SolidColorBrush(Color.FromRgb(0,0,0));
			var attributes = member[0].GetCustomAttributes(typeof(ColorInfoAttribute), false);
			// Where several attributes exist, the first one returned supplies the colour.
			return attributes.Length != 0 ? (from ColorInfoAttribute attribute in attributes select attribute.Color).FirstOrDefault() : new SolidColorBrush(Color.FromRgb(0, 0, 0));
		}
	}
}
