using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;

namespace FlightHelper.App.ViewModels;

/// Alles fertig Berechnete für die Anflugansicht: Plan, eigene Lage, Kurs,
/// Höhe, Kopfzeile und Hinweistext.
public sealed record Anflugsicht(
    // `null`, wenn die Anflugkarte in diesem Zustand nicht greift.
    Anflugplan? Plan,
    Kartenpunkt Eigene,
    double KursGrad,
    double HoeheFuss,
    string Kopf,
    string Hinweis,
    // Landehilfe des gewählten Pistenendes; null ohne gewähltes Ende.
    Landehilfe? Hilfe = null);
