/*
 * Describes one landing aid by identifier, name, frequency, true and magnetic course, glide angle,
 * equipment flags and system type. It derives a display label for the type, passing German texts
 * through Sprache.T so they show in the user's language, and checks whether the frequency lies in
 * the NAV band.
 */
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Model;

public sealed record Landehilfe(
    string Kennung,
    string Name,
    double Megahertz,
    double LandekursWahr,
    double LandekursMissweisend,
    double GleitwinkelGrad,
    bool HatGleitweg,
    bool HatDme,
    bool HatRueckkurs,
    Landesystemart Art)
{
    /// <summary>
    /// The ILS category names are fixed strings, and the other named types are translated. Any
    /// other Art value falls back on HatGleitweg: true gives plain "ILS", and false gives the
    /// translated Landekurssender text.
    /// </summary>
    public string ArtText => Art switch
    {
        Landesystemart.Cat1             => "ILS CAT I",
        Landesystemart.Cat2             => "ILS CAT II",
        Landesystemart.Cat3             => "ILS CAT III",
        Landesystemart.NurLandekurs     => Sprache.T("nur Landekurs (kein Gleitweg)"),
        Landesystemart.Igs              => Sprache.T("IGS (schräger Landekurs)"),
        Landesystemart.LdaOhneGleitweg  => Sprache.T("LDA ohne Gleitweg"),
        Landesystemart.LdaMitGleitweg   => Sprache.T("LDA mit Gleitweg"),
        Landesystemart.SdfOhneGleitweg  => Sprache.T("SDF ohne Gleitweg"),
        Landesystemart.SdfMitGleitweg   => Sprache.T("SDF mit Gleitweg"),
        _                               => HatGleitweg ? "ILS" : Sprache.T("Landekurssender"),
    };

    /// <summary>Liegt die Frequenz im NAV-Bereich (108–118 MHz)?</summary>
    public bool Brauchbar => Megahertz >= 108d && Megahertz <= 118d;
}
