/*
 * Value converter that negates a boolean in both directions, for bindings that need the opposite
 * of a bool property.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorsaTia.View
{
    public class InvertBoolenConverter : IValueConverter
    {
        public InvertBoolenConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value makes this cast throw.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
