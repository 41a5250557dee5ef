using FlightHelper.Core.Model;

namespace FlightHelper.Core.Checklists;

/// <summary>
/// Bestimmt aus dem Flugzeugzustand, auf welche Flugzeugart (Checklisten-
/// Fassung) die Normal-Checkliste einzurichten ist.
/// </summary>
/// <remarks>
/// Maßstab ist zuerst die Kategorie des Musters, danach der Triebwerkstyp,
/// danach der Titel; trifft keiner, gilt Kolbenmotor.
/// </remarks>
public static class Artbestimmung
{
    // Triebwerkstyp-Codes:
    private const int Kolbenmotor = 0;
    private const int Strahltriebwerk = 1;
    private const int KeinTriebwerk = 2;
    private const int Hubschrauberturbine = 3;
    private const int Turbinenpropeller = 5;

    /// <summary>Die Art zum übernommenen Flugzeugzustand.</summary>
    public static Flugzeugart Bestimmen(AircraftState? zustand)
        => zustand is null ? Flugzeugart.Kolben : Bestimmen(zustand.Category, zustand.EngineType, zustand.Title);

    /// <summary>
    /// Die Art ohne echten Zustand: nach der Kategorie des Musters, dann nach
    /// dem Triebwerkstyp, dann nach dem Titel; was davon stumm bleibt, ist
    /// Kolbenmotor.
    /// </summary>
    public static Flugzeugart Bestimmen(string? kategorie, int triebwerkstyp, string? titel = null)
        => AusKategorie(kategorie) ?? AusTriebwerk(triebwerkstyp) ?? AusTitel(titel) ?? Flugzeugart.Kolben;

    // Die Kategorie des Musters erkennt nur Hubschrauber, Ballon und
    // Segelflugzeug; alles andere entscheidet der Triebwerkstyp.
    private static Flugzeugart? AusKategorie(string? kategorie)
    {
        if (string.IsNullOrWhiteSpace(kategorie)) return null;
        var k = kategorie.Trim().ToLowerInvariant();
        if (k.Contains("helicopter") || k.Contains("helo") || k.Contains("rotor"))
            return Flugzeugart.Helikopter;
        if (k.Contains("balloon") || k.Contains("blimp") || k.Contains("airship"))
            return Flugzeugart.Ballon;
        if (k.Contains("glider") || k.Contains("sailplane"))
            return Flugzeugart.Segelflugzeug;
        return null; // kein Maßstab trifft
    }

    // Der Triebwerkstyp: 0 Kolben, 1 Strahltriebwerk, 3 Hubschrauber,
    // 5 Turboprop; kein Triebwerk und unbekannte Codes entscheiden nichts.
    private static Flugzeugart? AusTriebwerk(int triebwerkstyp) => triebwerkstyp switch
    {
        Kolbenmotor          => Flugzeugart.Kolben,
        Strahltriebwerk      => Flugzeugart.Jet,
        Turbinenpropeller    => Flugzeugart.Turboprop,
        Hubschrauberturbine  => Flugzeugart.Helikopter,
        KeinTriebwerk        => null,
        _                    => null
    };

    // Das Muster nennt die Art mitunter in seinem Titel; die Schreibweise
    // spielt dabei keine Rolle.
    private static Flugzeugart? AusTitel(string? titel)
    {
        if (string.IsNullOrWhiteSpace(titel)) return null;
        var t = titel.ToLowerInvariant();
        if (t.Contains("balloon") || t.Contains("ballon") || t.Contains("cameron")
            || t.Contains("zeppelin") || t.Contains("blimp"))
            return Flugzeugart.Ballon;
        if (t.Contains("helicopter") || t.Contains("h125") || t.Contains("h145")
            || t.Contains("bell ") || t.Contains("cabri") || t.Contains("robinson"))
            return Flugzeugart.Helikopter;
        if (t.Contains("glider") || t.Contains("segelflug") || t.Contains("discus")
            || t.Contains("ls8") || t.Contains("ask21"))
            return Flugzeugart.Segelflugzeug;
        return null;
    }

    /// <summary>Die Art in ihrer Anzeige-Schreibweise.</summary>
    public static string Klartext(this Flugzeugart art) => art switch
    {
        Flugzeugart.Turboprop       => "Turboprop",
        Flugzeugart.Jet             => "Jet",
        Flugzeugart.Helikopter      => "Hubschrauber",
        Flugzeugart.Ballon          => "Ballon",
        Flugzeugart.Segelflugzeug   => "Segelflugzeug",
        _                          => "Kolbenmotor",
    };

    /// <summary>Das Kennwort der Art (klein geschrieben).</summary>
    public static string Kennwort(this Flugzeugart art) => art switch
    {
        Flugzeugart.Turboprop       => "turboprop",
        Flugzeugart.Jet             => "jet",
        Flugzeugart.Helikopter      => "helikopter",
        Flugzeugart.Ballon          => "ballon",
        Flugzeugart.Segelflugzeug   => "segelflugzeug",
        _                          => "kolben",
    };

    /// <summary>Die Art zum Kennwort; unbekannt → <see langword="null"/>.</summary>
    public static Flugzeugart? AusKennwort(string? kennwort) => kennwort?.Trim().ToLowerInvariant() switch
    {
        "kolben"        => Flugzeugart.Kolben,
        "turboprop"     => Flugzeugart.Turboprop,
        "jet"           => Flugzeugart.Jet,
        "helikopter"    => Flugzeugart.Helikopter,
        "ballon"        => Flugzeugart.Ballon,
        "segelflugzeug" => Flugzeugart.Segelflugzeug,
        _               => null,
    };
}
