/*
 * Extension methods that turn each OverlayArt into German text for the user. Klartext gives the
 * display name and Zweck gives a sentence about when the overlay helps. Both are plain switches
 * over the enum. A new OverlayArt member therefore needs an entry in each one. Otherwise it shows
 * its identifier as name and no purpose line.
 */
namespace FlightHelper.App.Windows;

/// <summary>
/// Die Namen der Overlays, die der Anwender sieht.
/// </summary>
public static class OverlayArtNamen
{
    /// <summary>
    /// Values not listed fall back to their identifier via ToString. The result is never empty,
    /// just not a friendly name.
    /// </summary>
    public static string Klartext(this OverlayArt art)
    {
        // Names that mark a round instrument or a gauge in brackets set apart overlays that share
        // a topic, such as Windrose and Streifen.
        return art switch
        {
            OverlayArt.Checkliste => "Checkliste",
            OverlayArt.Funkspruch => "Funkspruch",
            OverlayArt.FunkUndQnh => "Funk und QNH",
            OverlayArt.Streifen => "Höhe und Steigrate (Rundinstrument)",
            OverlayArt.Geschwindigkeiten => "Geschwindigkeiten des Musters",
            OverlayArt.Sinkflug => "Sinkflug",
            OverlayArt.Anflugkarte => "Landeanflug-Karte",
            OverlayArt.Landehilfe => "Landehilfe (ILS)",
            OverlayArt.Windrose => "Wind und Trimmung (Rundinstrument)",
            OverlayArt.Triebwerk => "Triebwerk (Rundinstrument)",
            OverlayArt.Kraftstoff => "Kraftstoff (Tankuhr)",
            OverlayArt.Schalterfeld => "Schalter und Lampen",
            _ => art.ToString(),
        };
    }

    /// <summary>Für die Zeile unter dem Namen, denn der Name allein sagt nicht, wann man das brauchen kann.</summary>
    public static string Zweck(this OverlayArt art)
    {
        // Values not listed yield an empty string rather than the identifier, so the line under
        // the name simply stays blank.
        return art switch
        {
            OverlayArt.Checkliste => "Die laufende Liste im Blick behalten, ohne wegzuschauen.",
            OverlayArt.Funkspruch => "Den Wortlaut ablesen, während man ihn spricht.",
            OverlayArt.FunkUndQnh => "Die beiden Zahlen, die man im Cockpit einstellt.",
            OverlayArt.Streifen => "Wo du stehst und wohin es geht: der Zeiger läuft über die Hunderter, die volle Höhe steht als Zahl in der Mitte, daneben die Steigrate als Band.",
            OverlayArt.Geschwindigkeiten => "Abheben, Steigen, Anflug — für Start und Landung.",
            OverlayArt.Sinkflug => "Wann der Sinkflug beginnt und mit welcher Rate.",
            OverlayArt.Anflugkarte => "Welche Piste, wie du sie anfliegst und welche Höhe wo stehen soll.",
            OverlayArt.Landehilfe => "Die Frequenz fürs Navigationsgerät, Anflugkurs und Gleitwinkel — für die Landung ohne Sicht.",
            OverlayArt.Windrose => "Ein Zeiger zeigt, woher der Wind bezogen auf deine Nase kommt, die Stärke steht als Zahl in der Mitte — drumherum die drei Trimmachsen als Bänder.",
            OverlayArt.Triebwerk => "Der Zeiger im grünen Bogen sagt auf einen Blick, ob die Drehzahl passt — am Verstellpropeller dazu der Ladedruck als zweiter Zeiger im äußeren Kranz und die Stellung des Propellerhebels.",
            OverlayArt.Kraftstoff => "Füllstand von E bis F, darunter Verbrauch und wie lange und wie weit es damit noch reicht.",
            OverlayArt.Schalterfeld => "Batterie, Avionik, Lichter, Pumpe, Pitotheizung, Parkbremse und Fahrwerk als Leuchtfelder — dunkel heißt aus.",
            _ => string.Empty,
        };
    }
}
