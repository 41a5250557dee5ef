using System;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Erkennt, ob der aktuelle Flieger einen verstellbaren Propeller hat.
/// </summary>
/// <remarks>
/// MSFS-EngineType 1/2/3 = nicht verstellbar, 5 = verstellbar.
/// Für alle anderen Typen gilt die Erfahrung des Programmlaufs: steht der Propellerwert
/// zwischen den Anschlägen oder bewegt er sich im Lauf, ist er verstellbar. Der Schwellwert
/// von 2 Prozent trennt das echte Drehen vom Schwingen der Ruhelage.
/// </remarks>
public sealed class Propellererkennung
{
    // MSFS-EngineType: 1 Jet, 2 kein Triebwerk, 3 Hubschrauberturbine, 5 Turboprop
    private const int Turboprop = 5, Jet = 1, KeinTriebwerk = 2, Hubschrauberturbine = 3;

    // Abstand des Propellerwerts von den Anschlägen 0 und 100, in Prozent.
    private const double Anschlagsabstand = 3;

    private const double Bewegungsschwelle = 2;

    private double? _erstwert;
    private bool _erkannt;
    private string _muster = string.Empty;

    /// <summary>
    /// Sobald einmal Drehung beobachtet wurde, bleibt das Ergebnis stehen.
    /// Musterwechsel (Titel) setzt die Erkennung zurück.
    /// </summary>
    public bool Verstellbar(AircraftState s)
    {
        if (!string.Equals(_muster, s.Title, StringComparison.Ordinal))
        {
            _muster = s.Title;
            _erstwert = null;
            _erkannt = false;
        }

        // EngineType ist die Antriebsart nach MSFS.
        switch (s.EngineType)
        {
            case Jet:
            case KeinTriebwerk:
            case Hubschrauberturbine:
                return _erkannt = false;
            case Turboprop:
                return _erkannt = true;
        }

        if (_erkannt)
            return true;

        double wert = s.PropellerPercent;

        // Ein Propellerwert zwischen den Anschlägen bedeutet verstellbar.
        if (wert > Anschlagsabstand && wert < 100 - Anschlagsabstand)
            return _erkannt = true;

        double erstwert = _erstwert ??= wert;

        return Math.Abs(wert - erstwert) > Bewegungsschwelle && (_erkannt = true);
    }
}
