/*
 * Holds the values for a wind rose with trim bars below it as three dependency properties: the
 * trim rows as a read-only list, the preformatted temperature and the Windbild. Their metadata
 * carries no AffectsRender, so the properties only store values; InitializeComponent in the
 * constructor loads the markup.
 */
using System.Collections.Generic;
using System.Windows;
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Nav;

namespace FlightHelper.App.Controls;

/// <summary>
/// Die Wind-Rose mit Trimmanzeigen darunter.
/// </summary>
public partial class WindUndTrimm
{
    /// <summary>
    /// Zeilen defaults to null, not an empty list, so anything reading it must allow for null.
    /// </summary>
    public static readonly DependencyProperty ZeilenProperty = DependencyProperty.Register(
        nameof(Zeilen), typeof(IReadOnlyList<TrimmzeileViewModel>), typeof(WindUndTrimm), new PropertyMetadata(null));

    public static readonly DependencyProperty TemperaturProperty = DependencyProperty.Register(
        nameof(Temperatur), typeof(string), typeof(WindUndTrimm), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty WindbildProperty = DependencyProperty.Register(
        nameof(Windbild), typeof(Windbild), typeof(WindUndTrimm), new PropertyMetadata(default(Windbild)));

    /// <summary>
    /// Die Trimmanzeigen als reine Daten.
    /// </summary>
    public IReadOnlyList<TrimmzeileViewModel> Zeilen
    {
        get => (IReadOnlyList<TrimmzeileViewModel>)GetValue(ZeilenProperty);
        set => SetValue(ZeilenProperty, value);
    }

    /// <summary>Bereits formatiert mit Celsiuszeichen — die Rose liest keine Einheiten.</summary>
    public string Temperatur
    {
        get => (string)GetValue(TemperaturProperty);
        set => SetValue(TemperaturProperty, value);
    }

    public Windbild Windbild
    {
        get => (Windbild)GetValue(WindbildProperty);
        set => SetValue(WindbildProperty, value);
    }

    public WindUndTrimm() => InitializeComponent();
}
