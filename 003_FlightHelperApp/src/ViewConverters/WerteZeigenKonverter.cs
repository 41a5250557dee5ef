/*
 * True for a non-empty text, so a trigger shows a line only when it has something to say.
 */
using System.Globalization;
using System.Windows.Data;

namespace FlightHelper.App.ViewConverters;

public sealed class WerteZeigenKonverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => !string.IsNullOrEmpty(value as string);

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
