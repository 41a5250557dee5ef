using FlightHelper.Core.Flight;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// Eine Zeile des Trimm-Bandes: nicht eine Zahl, sondern wie weit man auf
/// welcher Seite am Anschlag ist.
/// </summary>
public sealed class TrimmzeileViewModel : ObservableObject
{
	private double _anteil;
	private string _wert = "—";
	private bool _neutral = true;

	public TrimmzeileViewModel(Trimmachse achse, string name)
	{
		Achse = achse;
		Name = name;
	}

	public Trimmachse Achse { get; }
	public string Name { get; }

	/// <summary>Welchen Teil der Balkenseite die Füllung zeigt.</summary>
	public double Anteil { get => _anteil; private set => Set(ref _anteil, value); }
	public string Wert { get => _wert; private set => Set(ref _wert, value); }
	public bool Neutral { get => _neutral; private set => Set(ref _neutral, value); }

	/// <summary>Steht der Wert in der Mitte, erscheint er in beiden Balkenseiten.</summary>
	private bool InDerMitte => Math.Abs(Anteil) < 0.0001;
	public string WertLinks => Anteil < 0 || InDerMitte ? Wert : string.Empty;
	public string WertRechts => Anteil > 0 || InDerMitte ? Wert : string.Empty;

	public void Uebernehmen(Trimmwert balken)
	{
		Anteil = balken.Anteil;
		Wert = balken.Wert;
		Neutral = balken.Neutral;
		Raise(nameof(WertLinks));
		Raise(nameof(WertRechts));
	}

	/// <summary>Setzt die Zeile auf den leeren Anfangszustand zurück.</summary>
	public void Leeren()
	{
		Anteil = 0;
		Wert = "—";
		Neutral = true;
		Raise(nameof(WertLinks));
		Raise(nameof(WertRechts));
	}
}
