/*
 * Models a landing aid as an immutable record of identifier, name, frequency, true and magnetic
 * course, glide angle and capability flags, plus the enum of its system types; the record turns
 * its type into German display text.
 */
namespace FlightHelper.Core.Model;

/// <summary>Art des Landemittels.</summary>
public enum Landesystemart
{
    Cat1,
    Cat2,
    Cat3,
    NurLandekurs,
    /// <summary>IGS — schräger Landekurs.</summary>
    Igs,
    LdaOhneGleitweg,
    LdaMitGleitweg,
    SdfOhneGleitweg,
    SdfMitGleitweg,
}

/// <summary>Ein Landemittel mit Frequenz, Landekurs und Gleitweg.</summary>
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
    /// Only an Art value outside the declared members reaches the default arm, which then uses
    /// HatGleitweg to choose between ILS and Landekurssender.
    /// </summary>
    public string ArtText => Art switch
    {
        Landesystemart.Cat1 => "ILS CAT I",
        Landesystemart.Cat2 => "ILS CAT II",
        Landesystemart.Cat3 => "ILS CAT III",
        Landesystemart.NurLandekurs => "nur Landekurs (kein Gleitweg)",
        Landesystemart.Igs => "IGS (schräger Landekurs)",
        Landesystemart.LdaOhneGleitweg => "LDA ohne Gleitweg",
        Landesystemart.LdaMitGleitweg => "LDA mit Gleitweg",
        Landesystemart.SdfOhneGleitweg => "SDF ohne Gleitweg",
        Landesystemart.SdfMitGleitweg => "SDF mit Gleitweg",
        _ => HatGleitweg ? "ILS" : "Landekurssender",
    };

    /// <summary>Die Frequenz liegt im Landekurs-Band von 108,00 bis 118,00 MHz.</summary>
    public bool Brauchbar => Megahertz >= 108.0 && Megahertz <= 118.0;
}
