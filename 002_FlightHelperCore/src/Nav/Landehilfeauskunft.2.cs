using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>
/// Eine einzelne Auskunft der Landehilfe: der Zahlenwert, ein kurzer Hinweis dazu
/// und — falls bekannt — der Navigationsstand, auf den sich beides bezieht.
/// </summary>
public sealed record Landehilfeauskunft(
    string Wert,
    string Hinweis,
    Navstand Stand,
    double? NavFrequenz);
