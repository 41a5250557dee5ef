using System.Globalization;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>Was die Landehilfe oder die gewählte Piste dem Piloten zu sagen hat.</summary>
public sealed record Landehilfeauskunft(string Frequenztext, string Text, Navstand Stand, double? FrequenzZumSchalten);

/// <summary>Was die gewählte Piste über die Bahn selbst verrät.</summary>
public sealed record Pistenauskunft(string Wert, string Hinweis);

/// <summary>Erklärt die Landehilfe und die gewählte Piste dem Piloten — ohne dass er wissen muss, was NAV1 ist.</summary>
public static class Landeauskunft
{
    /// <summary>Meter in Fuß.</summary>
    private const double FussJeMeter = Flight.Hoehenangabe.FussJeMeter;

    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>Was die beim Flug-Start gewählte Piste verrät.</summary>
    /// <param name="piste">Die gewählte Piste; auf null fällt der Text leer.</param>
    /// <param name="primaer">Das primäre Pistenende.</param>
    /// <param name="s">Der aktuelle Zustand.</param>
    /// <returns>Auskunft zur Piste.</returns>
    public static Pistenauskunft ZurPiste(RunwayInfo? piste, bool primaer, AircraftState s)
    {
        if (piste == null)
        {
            return new Pistenauskunft("—", "Noch keine Piste gewählt.");
        }

        string name = piste.NameOf(primaer);
        double laenge = piste.LengthMeters;
        double breite = piste.WidthMeters;
        string wert = laenge > 0 ? $"{name} · {laenge.ToString("N0", De)} m" : name;

        string beschreibung = Kurstext(piste, primaer, s);
        if (breite > 0)
        {
            beschreibung += $"\n{laenge.ToString("N0", De)} × {breite.ToString("N0", De)} m ({(laenge * FussJeMeter).ToString("N0", De)} ft)";
        }

        var besonderheiten = new List<string>();
        if (piste.PatternAltitudeFeet > 0)
        {
            besonderheiten.Add($"Platzrunde {piste.PatternAltitudeFeet.ToString("N0", De)} ft");
        }

        string befeuerung = Befeuerung(piste);
        if (befeuerung.Length > 0)
        {
            besonderheiten.Add(befeuerung);
        }

        if (besonderheiten.Count > 0)
        {
            beschreibung += "\n" + string.Join(" · ", besonderheiten);
        }

        if (!piste.LandingAllowedOn(primaer))
        {
            beschreibung = "Auf diesem Ende ist keine Landung vorgesehen — anderes Ende oder andere Bahn wählen.\n" + beschreibung;
        }

        return new Pistenauskunft(wert, beschreibung);
    }

    /// <summary>Richtungstext einer Piste, missweisend und rechtweisend.</summary>
    private static string Kurstext(RunwayInfo piste, bool primaer, AircraftState s)
    {
        double wahr = piste.HeadingOf(primaer);
        double missw = Landekurs.Missweisend(wahr, s.MagneticVariationDegrees);
        return $"Landerichtung {Grad(missw)} missweisend · rechtweisend {Grad(wahr)}";
    }

    /// <summary>Wie viel Kantenfeuer und wie viel Mittellinienfeuer die Bahn hat, in einem Satz.</summary>
    private static string Befeuerung(RunwayInfo piste)
    {
        var teile = new List<string>();
        string kanten = Feuerstaerke(piste.EdgeLights);
        if (kanten.Length > 0)
        {
            teile.Add($"Kantenfeuer {kanten}");
        }

        string mitte = Feuerstaerke(piste.CenterLights);
        if (mitte.Length > 0)
        {
            teile.Add($"Mittellinienfeuer {mitte}");
        }

        return teile.Count == 0 ? string.Empty : string.Join(", ", teile);
    }

    private static string Feuerstaerke(int stufe) => stufe switch
    {
        1 => "schwach",
        2 => "mittel",
        3 => "hell",
        _ => string.Empty,
    };

    /// <summary>Grad ohne Nachkommastellen mit Gradzeichen.</summary>
    private static string Grad(double wert) => Landekurs.Normalisieren(wert).ToString("F0", De) + "°";

    /// <summary>Weicht um weniger als so viel Grad von der Pistenrichtung ab, muss niemand ausrichten.</summary>
    public const double SchraegAbGrad = 5.0;

    /// <summary>Vergleich von Frequenzen: die Simulation liefert Megahertz in kleinsten Schritten.</summary>
    private const double Frequenztoleranz = 0.005;

    /// <summary>Was die Landehilfe gerade braucht und ob der Flieger sie hat.</summary>
    /// <param name="piste">Die gewählte Piste; auf null fällt alles leer.</param>
    /// <param name="primaer">Das primäre Pistenende.</param>
    /// <param name="s">Der aktuelle Zustand.</param>
    /// <returns>Frequenz, Klartext, Stand und die Frequenz zum Nachstellen.</returns>
    public static Landehilfeauskunft ZurLandehilfe(RunwayInfo? piste, bool primaer, AircraftState s)
    {
        if (piste == null)
        {
            return new Landehilfeauskunft("—", "Noch keine Piste gewählt.", Navstand.KeineHilfe, null);
        }

        Landehilfe? hilfe = piste.IlsOf(primaer);
        string pistenname = piste.NameOf(primaer);
        if (hilfe is null || !hilfe.Brauchbar)
        {
            string kennung = piste.IlsIcaoOf(primaer);
            string text = kennung.Length > 0
                ? $"Zur Piste {pistenname} lädt der Simulator die Landehilfe noch."
                : $"Piste {pistenname} hat keine Landehilfe — diese Bahn wird auf Sicht angeflogen.";
            return new Landehilfeauskunft("—", text, Navstand.KeineHilfe, null);
        }

        Navstand stand = Stand(hilfe, s);
        var zeilen = new List<string>
        {
            $"{hilfe.ArtText} „{hilfe.Kennung}“ · Kurs {Grad(hilfe.LandekursMissweisend)} missweisend",
        };

        if (hilfe.HatGleitweg && hilfe.GleitwinkelGrad > 0)
        {
            double sinkrate = Sinkrate(hilfe.GleitwinkelGrad, s.GroundSpeedKnots);
            string sinktext = sinkrate > 0 ? $" · rund {sinkrate.ToString("N0", De)} ft/min bei {s.GroundSpeedKnots.ToString("N0", De)} kt" : string.Empty;
            zeilen.Add($"Gleitweg {hilfe.GleitwinkelGrad.ToString("N1", De)}°{sinktext}");
        }
        else
        {
            zeilen.Add("Kein Gleitweg — Höhe selbst führen (300 ft je Meile).");
        }

        double abweichung = Landekurs.Abweichung(hilfe.LandekursWahr, piste.HeadingOf(primaer));
        if (Math.Abs(abweichung) >= SchraegAbGrad)
        {
            zeilen.Add($"Achtung: Leitstrahl {Math.Abs(abweichung).ToString("N0", De)}° schräg zur Piste — ausrichten, sobald du die Bahn siehst.");
        }

        if (hilfe.HatRueckkurs)
        {
            zeilen.Add("Mit Rückkurs — auf der falschen Seite zeigt die Nadel verkehrt herum.");
        }

        zeilen.Add(Standtext(stand, hilfe, s));
        string nadel = Nadeltext(stand, s);
        if (nadel.Length > 0)
        {
            zeilen.Add(nadel);
        }

        bool aufNav1 = stand is Navstand.Empfangen or Navstand.OhneEmpfang;
        return new Landehilfeauskunft(hilfe.Megahertz.ToString("F2", De) + " MHz", string.Join("\n", zeilen), stand, aufNav1 ? null : hilfe.Megahertz);
    }

    /// <summary>Wohin die Kursnadel schlägt: der Pfeil am Gerät selbst, nicht eine Zahl.</summary>
    private static string Nadeltext(Navstand stand, AircraftState s)
    {
        if (stand != Navstand.Empfangen || !s.Nav1HasLocalizer)
        {
            return string.Empty;
        }

        var teile = new List<string>();
        teile.Add(Math.Abs(s.Nav1Cdi) < Nadelruhe ? "Kursnadel mittig"
            : s.Nav1Cdi > 0 ? "Kursnadel rechts — nach rechts steuern" : "Kursnadel links — nach links steuern");
        if (s.Nav1HasGlideSlope)
        {
            teile.Add(Math.Abs(s.Nav1Gsi) < Nadelruhe ? "Gleitwegnadel mittig"
                : s.Nav1Gsi > 0 ? "Gleitwegnadel oben — du bist zu tief" : "Gleitwegnadel unten — du bist zu hoch");
        }

        return string.Join(" · ", teile);
    }

    /// <summary>Ruhezone der Nadeln: im Rauschen der Anzeige pendeln sie sonst ständig hin und her.</summary>
    private const double Nadelruhe = 12.0;

    /// <summary>Sinkrate in ft/min, die der Gleitweg von sich aus fordert.</summary>
    /// <param name="gleitwinkelGrad">Gleitwinkel in Grad.</param>
    /// <param name="geschwindigkeitUeberGrundKnoten">Geschwindigkeit über Grund in Knoten.</param>
    /// <returns>Sinkrate in ft/min.</returns>
    public static double Sinkrate(double gleitwinkelGrad, double geschwindigkeitUeberGrundKnoten)
    {
        if (gleitwinkelGrad <= 0 || geschwindigkeitUeberGrundKnoten <= 0)
        {
            return 0.0;
        }

        const double seemeilenInFuss = 6076.12;
        return geschwindigkeitUeberGrundKnoten * Math.Tan(gleitwinkelGrad * Math.PI / 180.0) * seemeilenInFuss / 60.0;
    }

    /// <summary>Ordnet die gesetzte Frequenz dem Stand im Flieger zu.</summary>
    /// <param name="hilfe">Die gewählte Landehilfe.</param>
    /// <param name="s">Der aktuelle Zustand.</param>
    /// <returns>Stand der Anlage im Flieger.</returns>
    public static Navstand Stand(Landehilfe hilfe, AircraftState s)
    {
        if (!hilfe.Brauchbar)
        {
            return Navstand.KeineHilfe;
        }

        if (Gleich(hilfe.Megahertz, s.Nav1ActiveMhz))
        {
            return s.Nav1HasSignal ? Navstand.Empfangen : Navstand.OhneEmpfang;
        }

        if (Gleich(hilfe.Megahertz, s.Nav1StandbyMhz))
        {
            return Navstand.AufStandby;
        }

        if (Gleich(hilfe.Megahertz, s.Nav2ActiveMhz))
        {
            return Navstand.AufNav2;
        }

        return Navstand.NichtEingestellt;
    }

    private static string Standtext(Navstand stand, Landehilfe hilfe, AircraftState s)
    {
        string frequenz = hilfe.Megahertz.ToString("F2", De);
        return stand switch
        {
            Navstand.Empfangen => "Steht auf NAV 1 und wird empfangen.",
            Navstand.OhneEmpfang => "Steht auf NAV 1, noch kein Signal — meist zu weit weg oder zu tief.",
            Navstand.AufStandby => $"{frequenz} liegt auf NAV 1 Standby — am Gerät aktiv schalten.",
            Navstand.AufNav2 => $"{frequenz} steht auf NAV 2 — für den Anflug gehört sie auf NAV 1.",
            _ => s.Nav1ActiveMhz > 0
                ? $"NAV 1 steht auf {s.Nav1ActiveMhz.ToString("F2", De)} — {frequenz} einstellen."
                : $"NAV 1 ist nicht eingestellt — {frequenz} einstellen.",
        };
    }

    private static bool Gleich(double a, double b) => Math.Abs(a - b) < Frequenztoleranz;
}
