/*
 * Ten kinds of landing aid for a runway, with Keins as the zero default.
 */
namespace FlightHelper.Core.Model;

/// <summary>Art der Landehilfe einer Piste.</summary>
public enum Landesystemart
{
    Keins,
    Cat1,
    Cat2,
    Cat3,
    NurLandekurs,
    Igs,
    LdaOhneGleitweg,
    LdaMitGleitweg,
    SdfOhneGleitweg,
    SdfMitGleitweg
}
