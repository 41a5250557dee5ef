/*
 * Shows which control belongs to the main view model's active zone and updates the hint whenever
 * AktiveZone changes. The handler is attached in the constructor and removed in OnClosed, so the
 * main view model no longer references a closed window.
 */
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Steuerung;
using System.Windows;
using System.Windows.Markup;

namespace FlightHelper.App.Windows;

/// <summary>
/// Das Cockpit als eigenes Fenster, modeless: es bleibt offen, während das Fernsteuern weitergeht. Es zeigt
/// an, welches Bedienteil zur aktiven Zone gehört.
/// </summary>
public partial class CockpitWindow
{
    private readonly MainViewModel _viewModel;

    public CockpitWindow(MainViewModel viewModel, Window owner)
    {
        InitializeComponent();
        DataContext = viewModel;
        Owner = owner;
        _viewModel = viewModel;
        _viewModel.PropertyChanged += ViewModelGeaendert;
        ZeigeZonenhinweis();
    }

    private void ViewModelGeaendert(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MainViewModel.AktiveZone))
        {
            ZeigeZonenhinweis();
        }
    }

    private void ZeigeZonenhinweis()
    {
        // Looks up the zone by Kennung in Schalterliste.Alle. With no match, the fallback text
        // says nothing is highlighted.
        var schalter = Schalterliste.Alle.FirstOrDefault(s => s.Kennung == _viewModel.AktiveZone);
        ZonenHinweis.Text = schalter is null
            ? "Zu diesem Punkt gibt es kein Bedienteil, das der Simulator meldet — nichts hervorgehoben."
            : $"Hervorgehoben: {schalter.Klartext}.";
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Close();

    protected override void OnClosed(EventArgs e)
    {
        _viewModel.PropertyChanged -= ViewModelGeaendert;
        base.OnClosed(e);
    }
}
