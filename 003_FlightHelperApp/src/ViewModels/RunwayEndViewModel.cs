/*
 * Holds one runway end: its fixed name, true heading and size, plus a wind text and headwind value
 * that are refreshed from the current wind. Geometry is built only from values set in the
 * constructor, so it never changes.
 */
using System.Globalization;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.ViewModels;

public sealed class RunwayEndViewModel : ObservableObject
{
    private readonly double _lengthMeters;
    private readonly double _widthMeters;
    private string _wind = "—";
    private bool _isBest;

    // Zahlenformat der eingestellten Sprache.
    private static CultureInfo Kultur => Sprache.Kultur;

    public RunwayEndViewModel(string name, double headingTrue, double lengthMeters, double widthMeters)
    {
        _lengthMeters = lengthMeters;
        _widthMeters = widthMeters;
        Name = name;
        HeadingTrue = headingTrue;
    }

    public string Name { get; }

    public double HeadingTrue { get; }

    /// <summary>
    /// Example in English number format: heading 273.4, length 2500 and width 45 give "273° · 2,500
    /// m × 45 m".
    /// </summary>
    public string Geometry => $"{HeadingTrue.ToString("N0", Kultur)}° · {_lengthMeters.ToString("N0", Kultur)} m × {_widthMeters.ToString("N0", Kultur)} m";

    public string Wind
    {
        get => _wind;
        private set => Set(ref _wind, value);
    }

    public bool IsBest
    {
        get => _isBest;
        set => Set(ref _isBest, value);
    }

    /// <summary>
    /// Stays 0 until UpdateWind runs and is kept as a number so runway ends can be compared, while
    /// Wind holds only the text.
    /// </summary>
    public double HeadwindKnots { get; private set; }

    public void UpdateWind(double windFromDirectionTrue, double windSpeedKnots)
    {
        // The component math and the wording both come from WindComponents, using this end's true
        // heading against the wind's true direction.
        var components = WindComponents.Calculate(HeadingTrue, windFromDirectionTrue, windSpeedKnots);
        HeadwindKnots = components.HeadwindKnots;
        Wind = components.Describe();
    }
}
