/*
 * Holds one trim axis row for display: Uebernehmen copies the pointer position, value text and
 * neutral flag from a computed Trimmwert, and Leeren resets them to the centre with a dash.
 * WertLinks and WertRechts are derived from Anteil and Wert, so both methods raise those change
 * notifications themselves after setting the stored properties.
 */
using FlightHelper.Core.Flight;

namespace FlightHelper.App.ViewModels;

/// <summary>Eine Achse der Trimmleiste – Name und Wert je einmal, nicht in jeder Kachel für sich.</summary>
public sealed class TrimmzeileViewModel : ObservableObject
{
    public TrimmzeileViewModel(Trimmachse achse, string name)
    {
        Achse = achse;
        Name = name;
    }

    /// <summary>Die Achse in der Flugdynamik – daran merken wir, welche Achse dies hier ist.</summary>
    public Trimmachse Achse { get; }

    /// <summary>Der Name der Achse, links an der Leiste: „Quer", „Höhe", „Seite".</summary>
    public string Name { get; }

    /// <summary>Wohin der Zeiger zeigt, von –1 (links bzw. unten) bis 1 (rechts bzw. oben).</summary>
    public double Anteil { get => _anteil; private set => Set(ref _anteil, value); }
    private double _anteil;

    /// <summary>Der Wert der Achse als Zahl, die daneben steht.</summary>
    public string Wert { get => _wert; private set => Set(ref _wert, value); }
    private string _wert = "—";

    /// <summary>Ob die Achse neutral getrimmt ist.</summary>
    public bool Neutral { get => _neutral; private set => Set(ref _neutral, value); }
    private bool _neutral = true;

    /// <summary>
    /// Die Zahl steht auf der Seite, zu der der Zeiger ausschlägt; in der Mitte auf beiden.
    /// </summary>
    public string WertLinks => Anteil < 0 || InDerMitte ? Wert : string.Empty;
    public string WertRechts => Anteil > 0 || InDerMitte ? Wert : string.Empty;

    /// <summary>
    /// The tolerance keeps tiny floating values near zero from picking a side.
    /// </summary>
    private bool InDerMitte => System.Math.Abs(Anteil) < 0.0001;

    /// <summary>Den Zeiger und die Zahl aus dem ausgerechneten Wert übernehmen.</summary>
    public void Uebernehmen(Trimmwert balken)
    {
        Anteil = balken.Anteil;
        Wert = balken.Wert;
        Neutral = balken.Neutral;
        Raise(nameof(WertLinks));
        Raise(nameof(WertRechts));
    }

    /// <summary>Die Zeile ohne Wert: der Zeiger in der Mitte, ein Strich statt der Zahl.</summary>
    public void Leeren()
    {
        Anteil = 0;
        Wert = "—";
        Neutral = true;
        Raise(nameof(WertLinks));
        Raise(nameof(WertRechts));
    }
}
