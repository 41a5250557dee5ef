/*
 * Shows the binding list kept in App.Settings.Steuerungsblatt and lets the user toggle learn mode,
 * add a row by hand, rewrite an action or remove a row. Every change edits the shared settings
 * list in place, saves it at once through SettingsStore.Save and rebuilds the view with Zeigen.
 * The Steuerungslernen instance handed in sends status texts through Gemeldet and list changes
 * through BlattGeaendert. The window subscribes in the constructor and unsubscribes in OnClosed.
 */
using System.Windows;
using FlightHelper.App.Remote;
using FlightHelper.App.Settings;
using FlightHelper.Core.Sprachen;
using Button = System.Windows.Controls.Button;

namespace FlightHelper.App.Windows;

/// <summary>
/// Übersicht der angelegten und gelernten Tasten, sortiert nach Gerät und Taste.
///
/// <para>„Lernen" schaltet den Lernmodus um.
/// „+ Zeile" legt eine Zeile von Hand an. Die Wirkung steht in der
/// Zeile und ist überschreibbar.</para>
/// </summary>
public partial class SteuerungWindow : Window
{
    private readonly Steuerungslernen _lernen;

    public SteuerungWindow(Window owner, Steuerungslernen lernen)
    {
        InitializeComponent();
        Owner = owner;
        _lernen = lernen;
        _lernen.Gemeldet += Melden;
        _lernen.BlattGeaendert += Zeigen;

        Zeigen();
        ZeigeLernstand();
    }

    /// <summary>
    /// Returns the settings list itself, not a copy, so Add and RemoveAll below change what
    /// SettingsStore.Save writes.
    /// </summary>
    private static List<Steuerungseintrag> Blatt => App.Settings.Steuerungsblatt;

    /// <summary>Blatt aufbauen — nach Gerät, dann nach Tastennummer, dann nach Taste.</summary>
    private void Zeigen()
    {
        var zeilen = Blatt
            .OrderBy(e => e.Geraet)
            .ThenBy(Nummer)
            .ThenBy(e => e.Taste)
            .ToList();

        // Neu zuweisen, damit die Anzeige die neue Liste übernimmt.
        Liste.ItemsSource = null;
        Liste.ItemsSource = zeilen;

        Leer.Visibility = zeilen.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        Fusszeile.Text = zeilen.Count switch
        {
            0 => Sprache.T("Strg + Alt + B öffnet dieses Fenster auch im Flug."),
            1 => Sprache.T("1 Taste eingetragen · Strg + Alt + B öffnet dieses Fenster auch im Flug."),
            _ => Sprache.T("{0} Tasten eingetragen · Strg + Alt + B öffnet dieses Fenster auch im Flug.", zeilen.Count),
        };
    }

    /// <summary>
    /// Nummer aus dem Tastennamen — „Knopf 10" hinter „Knopf 9". Wo keine Nummer
    /// drinsteht, ganz hinten.
    /// </summary>
    private static int Nummer(Steuerungseintrag eintrag)
    {
        // All digits of the name are joined: "Knopf 10" gives 10, "Umschalt + F1" gives 1, and
        // "Knopf 1 Achse 2" gives 12.
        var ziffern = new string(eintrag.Taste.Where(char.IsDigit).ToArray());
        // A digit run too long for int fails TryParse and sorts last, like a name with no digits.
        return ziffern.Length > 0 && int.TryParse(ziffern, out var nummer) ? nummer : int.MaxValue;
    }

    /// <summary>Beschriftung des Lernknopfes und Hinweiszeile an den Stand anpassen.</summary>
    private void ZeigeLernstand()
    {
        LernenKnopf.Content = _lernen.Aktiv ? Sprache.T("Lernmodus ausschalten") : Sprache.T("Lernmodus einschalten");

        // Only fills an empty feedback line, so a message already shown by Melden or Lernen_Click
        // is not overwritten.
        if (_lernen.Aktiv && Rueckmeldung.Text.Length == 0)
            Rueckmeldung.Text = Sprache.T("Lernmodus läuft — drücke jetzt eine Taste am Joystick.");
    }

    // Aus Gerätethread: in den UI-Thread geschoben.
    private void Melden(string text) => Dispatcher.BeginInvoke(() =>
    {
        Rueckmeldung.Text = text;
        ZeigeLernstand();
    });

    private void Lernen_Click(object sender, RoutedEventArgs e)
    {
        var aktiv = _lernen.Umschalten();
        // Umschalten returns the new state, so the text matches the mode actually in force.
        Rueckmeldung.Text = aktiv
            ? Sprache.T("Lernmodus läuft — drücke jetzt eine Taste am Joystick. Die Joystick-Fernbedienung ist so lange aus.")
            : Sprache.T("Lernmodus aus.");
        ZeigeLernstand();
    }

    // Wirkung in der Zeile geändert — gilt danach als selbst eingetragen; gespeichert wird sofort.
    private void Wirkung_LostFocus(object sender, RoutedEventArgs e)
    {
        // The row's Tag carries the entry's Kennung, which is how the edited TextBox finds its
        // entry.
        if (sender is not System.Windows.Controls.TextBox feld || feld.Tag is not string kennung) return;
        var eintrag = Blatt.FirstOrDefault(x => x.Kennung == kennung);
        if (eintrag == null) return;

        var wirkung = feld.Text.Trim();
        // The text is trimmed first, so a change made only of spaces counts as unchanged. An
        // unchanged text on an entry not yet marked as self-entered leaves it as learned; every
        // other case marks it self-entered and saves.
        if (wirkung == eintrag.Wirkung && !eintrag.SelbstEingetragen) return;
        eintrag.Wirkung = wirkung;
        eintrag.SelbstEingetragen = true;
        SettingsStore.Save(App.Settings);
    }

    // Eine Zeile von Hand.
    private void Zeile_Click(object sender, RoutedEventArgs e)
    {
        var neu = Zeilenabfrage.Fragen(this);
        if (neu == null) return;

        // "hand:" plus a 32-digit GUID gives each hand row a unique Kennung, and the shared Geraet
        // value keeps all hand rows together in the sort.
        Blatt.Add(new Steuerungseintrag
        {
            Kennung = $"hand:{Guid.NewGuid():N}",
            Geraet = "Von Hand",
            Taste = neu.Value.Taste,
            Wirkung = neu.Value.Wirkung,
            SelbstEingetragen = true,
        });
        SettingsStore.Save(App.Settings);
        Zeigen();
        Rueckmeldung.Text = Sprache.T("„{0}“ eingetragen.", neu.Value.Taste);
    }

    private void Entfernen_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement knopf || knopf.Tag is not string kennung) return;
        // Removes every entry with this Kennung, not just the first.
        Blatt.RemoveAll(x => x.Kennung == kennung);
        SettingsStore.Save(App.Settings);
        Zeigen();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Close();

    protected override void OnClosed(EventArgs e)
    {
        // Without this, the longer-lived Steuerungslernen would keep calling into the closed
        // window.
        _lernen.Gemeldet -= Melden;
        _lernen.BlattGeaendert -= Zeigen;
        base.OnClosed(e);
    }
}
