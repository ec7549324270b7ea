using System;
using System.Windows.Media;

namespace LauncherCommon.Attributes
{
    /// <summary>
    /// The colour an enum member is shown in, read by ColorInfoConverter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ColorInfoAttribute : Attribute
    {
        private readonly string _color;

        /// <param name="color">A colour as XAML writes it, such as "Green" or "#FF8C00".</param>
        public ColorInfoAttribute(string color)
        {
            _color = color;
        }

        public SolidColorBrush Color
        {
            get { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(_color)); }
        }
    }
}
