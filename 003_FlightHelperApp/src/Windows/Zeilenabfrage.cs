/*
 * Builds a small modal dialog entirely in code for adding a binding row by hand: one field for the
 * key and one for its action. Fragen assembles the controls, shows the dialog owned by the given
 * window and waits. It returns both texts trimmed when confirmed, or null when the dialog is
 * cancelled or closed. Colours come from the application's resource keys BgBrush, TileBrush,
 * TextBrush, LineBrush and MutedBrush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FlightHelper.Core.Sprachen;
using Button = System.Windows.Controls.Button;
using Orientation = System.Windows.Controls.Orientation;
using TextBox = System.Windows.Controls.TextBox;

namespace FlightHelper.App.Windows;

/// <summary>
/// Fenster „Zeile anlegen" für die Tastenübersicht — Taste und Wirkung werden von Hand eingetragen.
/// </summary>
public static class Zeilenabfrage
{
    /// <returns>Taste und Wirkung — oder null, wenn abgebrochen wurde.</returns>
    public static (string Taste, string Wirkung)? Fragen(Window besitzer)
    {
        // The example texts go into each field's ToolTip, not into the field as placeholder text.
        var taste = Feld(Sprache.T("z. B. G, Umschalt + F1, Knopf 8 am Schubhebel"));
        var wirkung = Feld(Sprache.T("z. B. Fahrwerk ausfahren, Sicht nach hinten"));

        // IsDefault lets Enter trigger this button from either field.
        var eintragen = new Button
        {
            Content = Sprache.T("Eintragen"),
            IsDefault = true,
            Padding = new Thickness(14, 4, 14, 4)
        };
        // IsCancel makes this button and Escape close the dialog without a true DialogResult, so
        // Fragen returns null.
        var abbrechen = new Button
        {
            Content = Sprache.T("Abbrechen"),
            IsCancel = true,
            Margin = new Thickness(8, 0, 0, 0),
            Padding = new Thickness(14, 4, 14, 4)
        };
        var knoepfe = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 4, 0, 0)
        };
        knoepfe.Children.Add(eintragen);
        knoepfe.Children.Add(abbrechen);

        var inhalt = new StackPanel { Margin = new Thickness(16) };
        inhalt.Children.Add(Beschriftung(Sprache.T("Taste oder Knopf"))); inhalt.Children.Add(taste);
        inhalt.Children.Add(Beschriftung(Sprache.T("Was sie tut"))); inhalt.Children.Add(wirkung);
        inhalt.Children.Add(new TextBlock
        {
            Text = Sprache.T("Die Wirkung kannst du auch später in der Zeile ändern."),
            FontSize = 11,
            Margin = new Thickness(0, 2, 0, 8),
            TextWrapping = TextWrapping.Wrap,
            Foreground = (Brush)System.Windows.Application.Current.Resources["MutedBrush"]
        });
        inhalt.Children.Add(knoepfe);

        var fenster = new Window
        {
            Title = Sprache.T("Zeile anlegen"),
            Owner = besitzer,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            SizeToContent = SizeToContent.WidthAndHeight,
            Width = 420,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            Background = (Brush)System.Windows.Application.Current.Resources["BgBrush"],
            Content = inhalt
        };

        eintragen.Click += (_, _) =>
        {
            // A blank key keeps the dialog open and puts the cursor back into the key field; an
            // empty action is allowed.
            if (taste.Text.Trim().Length == 0) { taste.Focus(); return; }
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            fenster.DialogResult = true;
        };
        // Focus is set after Loaded because the field cannot take keyboard focus before the window
        // is shown.
        fenster.Loaded += (_, _) => { taste.Focus(); Keyboard.Focus(taste); };

        // Fields are read after the dialog closes, and both values are trimmed again.
        return fenster.ShowDialog() == true ? (taste.Text.Trim(), wirkung.Text.Trim()) : null;
    }

    private static TextBox Feld(string hinweis) => new()
    {
        Margin = new Thickness(0, 0, 0, 10),
        Padding = new Thickness(6, 4, 6, 4),
        FontSize = 14,
        Background = (Brush)System.Windows.Application.Current.Resources["TileBrush"],
        Foreground = (Brush)System.Windows.Application.Current.Resources["TextBrush"],
        BorderBrush = (Brush)System.Windows.Application.Current.Resources["LineBrush"],
        ToolTip = hinweis
    };

    private static TextBlock Beschriftung(string text) => new()
    {
        Text = text,
        Margin = new Thickness(0, 0, 0, 4),
        Foreground = (Brush)System.Windows.Application.Current.Resources["MutedBrush"]
    };
}
