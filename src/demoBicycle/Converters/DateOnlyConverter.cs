/*
 * Avalonia value converter between DateOnly and DateTimeOffset; any other value type gives null in
 * either direction.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace demoBicycle.Converters;

// Carries an order's DateOnly to a DatePicker's DateTimeOffset? and back.
public class DateOnlyConverter : IValueConverter
{
    /// <summary>
    /// For example, 2026-01-09 becomes 2026-01-09 00:00 at offset zero.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is DateOnly date ? new DateTimeOffset(date, TimeOnly.MinValue, TimeSpan.Zero) : null;

    /// <summary>
    /// Keeps the DateTime part as it stands and drops the offset without converting to any time
    /// zone.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is DateTimeOffset date ? DateOnly.FromDateTime(date.DateTime) : null;
}
