#nullable enable

namespace FlightHelper.Core.Steuerung;

/// <summary>
/// Ordnet einen Punkttext dem passenden Schalter zu.
///
/// NVDAs Punkttext ist frei — „Klappen“, „Flaps“, „Flaps: Stufe 2“, bei deutscher Oberflaeche
/// eben „Klappen“. Darum die Stichworte-Liste je Schalter, nicht ein Abgleich des ganzen Textes.
/// Gewinner ist der laengste passende Treffer, bei gleicher Laenge der in der Liste weiter oben —
/// das haelt den Zuschnitt nachvollziehbar, ohne dass jemand Prioritaeten pflegen muss.
/// </summary>
public static class Zonenfinder
{
    public static Schalter? Finde(string punkttext)
    {
        if (string.IsNullOrWhiteSpace(punkttext)) return null;
        var t = punkttext.ToLowerInvariant();

        Schalter? gewinner = null;
        var bestLaenge = 0;
        foreach (var s in Schalterliste.Alle)
        foreach (var stichwort in s.Stichworte)
        {
            if (stichwort.Length <= bestLaenge) continue;
            if (t.Contains(stichwort, StringComparison.Ordinal))
            {
                gewinner = s;
                bestLaenge = stichwort.Length;
            }
        }
        return gewinner;
    }

    public static string Kennung(string punkttext) => Finde(punkttext)?.Kennung ?? string.Empty;
}
