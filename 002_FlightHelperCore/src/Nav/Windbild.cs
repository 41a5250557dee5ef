/*
 * Describes wind relative to heading as a value record and renders it as localized texts.
 * Bestimmen builds the record from an aircraft state, using WindComponents for the headwind and
 * crosswind parts and Landekurs.Normalisieren for the angles. Every text property checks
 * Windstille first, so a calm wind always gets a fixed text. Klartext is assembled from
 * Richtungstext and Kurztext.
 */
using System.Globalization;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;
namespace FlightHelper.Core.Nav;
public readonly record struct Windbild( double RichtungWahr, double Knoten, double RelativGrad, double GegenwindKnoten, double SeitenwindKnoten, bool VonLinks )
{
    private static CultureInfo Kultur
        => Sprache.Kultur;
    /// <summary>
    /// Speeds below this many knots, such as 0.8, count as calm.
    /// </summary>
    public const double Windstillegrenze = 1.0;
    public bool Windstille
        => Knoten < Windstillegrenze;
    public string Richtungstext
        => Windstille ? "—" : Math.Round( RichtungWahr ).ToString( "000", Kultur ) + "°";
    public string Knotentext
        => Windstille ? "0" : Math.Round( Knoten ).ToString( "N0", Kultur );
    public string Kurztext
    {
        get
        {
            if( Windstille )
            {
                return Sprache.T( "Windstille" );
            }
            // Magnitudes under 0.5 kt show as no longitudinal wind. Otherwise the sign picks the
            // wording: zero or positive reads as headwind, negative as tailwind.
            string längs = Math.Abs( GegenwindKnoten ) < 0.5
                ? Sprache.T( "kein Längswind" )
                : GegenwindKnoten >= 0 ? Sprache.T( "{0} kt Gegenwind", Math.Abs( GegenwindKnoten ).ToString( "N0", Kultur ) ) : Sprache.T( "{0} kt Rückenwind", Math.Abs( GegenwindKnoten ).ToString( "N0", Kultur ) );
            string quer = SeitenwindKnoten < 0.5
                ? Sprache.T( "kein Seitenwind" )
                : VonLinks ? Sprache.T( "{0} kt von links", SeitenwindKnoten.ToString( "N0", Kultur ) ) : Sprache.T( "{0} kt von rechts", SeitenwindKnoten.ToString( "N0", Kultur ) );
            return längs + " · " + quer;
        }
    }
    public string Klartext
        => Windstille ? Sprache.T( "Windstille" ) : Sprache.T( "aus {0} · {1}", Richtungstext, Kurztext );
    public string AusRichtung
    {
        get
        {
            if( Windstille )
            {
                return Sprache.T( "Windstille" );
            }
            // Splits the relative angle into eight 45° sectors. For example, 100° gives 2.22,
            // which rounds to 2 ("von rechts"). 350° gives 7.78, which rounds to 8, and % 8 wraps
            // it back to 0 ("von vorn").
            double v = Math.Round( RelativGrad / 45.0 ) % 8;
            return v switch
            {
                0 => Sprache.T( "von vorn" ),
                1 => Sprache.T( "von rechts vorn" ),
                2 => Sprache.T( "von rechts" ),
                3 => Sprache.T( "von rechts hinten" ),
                4 => Sprache.T( "von hinten" ),
                5 => Sprache.T( "von links hinten" ),
                6 => Sprache.T( "von links" ),
                _ => Sprache.T( "von links vorn" )
            };
        }
    }
    public static Windbild Bestimmen( AircraftState s )
    {
        var wind = WindComponents.Calculate( s.HeadingTrueDegrees, s.WindDirectionDegrees, s.WindSpeedKnots );
        // Negative speeds are clamped to zero, which makes them read as calm.
        return new Windbild( Landekurs.Normalisieren( s.WindDirectionDegrees ),
            Math.Max( 0.0, s.WindSpeedKnots ), Landekurs.Normalisieren( s.WindDirectionDegrees - s.HeadingTrueDegrees ),
            wind.HeadwindKnots, wind.CrosswindKnots, wind.FromLeft );
    }
}
