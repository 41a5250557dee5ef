/*
 * Wraps one airport for a list and turns an aircraft position into distance and bearing texts.
 * Until UpdatePosition is first called, Distance shows a dash and DistanceNm is double.MaxValue.
 */
using System.Globalization;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.ViewModels;

public sealed class AirportListItemViewModel : ObservableObject
{
    private string _distance = "—";
    private string _bearing = string.Empty;
    private bool _isSelected;

    public AirportListItemViewModel(AirportInfo info)
    {
        Info = info;
        Ident = info.Ident;
        // MaxValue puts an airport with no position yet after every measured one in any distance
        // comparison.
        DistanceNm = double.MaxValue;
    }

    // Zahlenformat der eingestellten Sprache.
    private static CultureInfo Kultur => Sprache.Kultur;

    public AirportInfo Info { get; }

    public string Ident { get; }

    public string Distance
    {
        get => _distance;
        private set => Set(ref _distance, value);
    }

    public string Bearing
    {
        get => _bearing;
        private set => Set(ref _bearing, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => Set(ref _isSelected, value);
    }

    public double DistanceNm { get; private set; }

    /// <summary>
    /// Example: 12.345 nm and 87.6° become "12.3 nm" and "88°" in English, and "12,3 nm" in German.
    /// </summary>
    public void UpdatePosition(double latitude, double longitude)
    {
        DistanceNm = GeoMath.DistanceNm(latitude, longitude, Info.Latitude, Info.Longitude);
        Distance = DistanceNm.ToString("N1", Kultur) + " nm";
        Bearing = GeoMath.BearingDegrees(latitude, longitude, Info.Latitude, Info.Longitude).ToString("N0", Kultur) + "°";
    }
}
