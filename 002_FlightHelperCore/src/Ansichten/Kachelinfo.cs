/*
 * Describes one tile's area, width and drag and top flags. It keeps the title and purpose
 * untranslated and translates them through Sprache.T on each read.
 */
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Ansichten;

/// <summary>
/// Alles was das Programm über eine Kachel weiß: wohin sie gehört, wie
/// breit sie ist, wie sie heißt und wozu sie da ist — Name und Zweck in
/// der eingestellten Sprache.
///
/// Die Liste aller Kacheln lebt in <see cref="Kachelliste"/>. Hier steht
/// nur die Form.
/// </summary>
public sealed record Kachelinfo(
    Kachelart Art,
    Kachelbereich Bereich,
    string Klartext,
    string Zweck,
    double Breite,
    bool Ziehbar = true,
    bool Oben = false)
{
    /// <summary>
    /// These hold the raw texts as passed in. The redeclared properties read through them, so a
    /// changed language shows on the next read.
    /// </summary>
    private readonly string _klartext = Klartext;
    private readonly string _zweck = Zweck;

    /// <summary>
    /// Die Breite einer Spalte; zwischen zwei Spalten liegt jeweils
    /// <see cref="Spaltenabstand"/>.
    /// </summary>
    public const double Spaltenbreite = 230;

    public const double Spaltenabstand = 12;

    public const double Spalte1 = Spaltenbreite;
    /// <summary>
    /// Two columns plus one gap: 230*2+12 = 472; three columns: 690+24 = 714.
    /// </summary>
    public const double Spalte2 = Spaltenbreite * 2 + Spaltenabstand;
    public const double Spalte3 = Spaltenbreite * 3 + Spaltenabstand * 2;

    public string Klartext
    {
        get => Sprache.T(_klartext);
        init => _klartext = value;
    }

    public string Zweck
    {
        get => Sprache.T(_zweck);
        init => _zweck = value;
    }
}
