/*
 * Converts between bool and Visibility, and can be used directly in XAML as a markup extension. An
 * optional parameter of "False" inverts the mapping in both directions. Null values give Collapsed
 * going forward and false going back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace PIG.Views.Converters
{
    public class BoolToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return Visibility.Collapsed;

            // The mapping is direct by default. bool.TryParse writes false on failure, so any
            // parameter that is not "True" or "False", such as "abc", also inverts the mapping.
            bool visible = true;
            if (parameter != null)
                bool.TryParse(parameter.ToString(), out visible);

            bool b = false;
            // Values that do not parse as a bool count as false. For example, the string "yes"
            // gives Collapsed when not inverted.
            bool.TryParse(value.ToString(), out b);

            if (visible)
                return b ? Visibility.Visible : Visibility.Collapsed;
            else
                return b ? Visibility.Collapsed : Visibility.Visible;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return false;

            bool visible = true;
            if (parameter != null)
                bool.TryParse(parameter.ToString(), out visible);

            Visibility visibility = Visibility.Collapsed;
            // On a parse failure, Enum.TryParse writes default(Visibility), which is Visible.
            Enum.TryParse<Visibility>(value.ToString(), out visibility);

            // When inverted, Hidden and Collapsed both map back to true, because only Visible is
            // compared.
            if (visible)
                return visibility == Visibility.Visible;
            else
                return visibility != Visibility.Visible;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance lets XAML write {local:BoolToVisibilityConverter} without
            // declaring a resource.
            return this;
        }
    }
}
