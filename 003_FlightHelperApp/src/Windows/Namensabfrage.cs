/*
 * Builds a small modal dialog in code that asks for the name of a saved view, prefilled with a
 * suggestion. Fragen returns the trimmed text when the user confirms with Speichern or Enter. It
 * returns null on cancel, Escape, closing the window, or a name that is blank after trimming. Text
 * and background brushes come from the application resources MutedBrush and BgBrush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FlightHelper.App.Windows;

/// <summary>
/// Fragt, wie eine Ansicht heißt. Eine eigene, kleine Abfrage im Stil des Programms,
/// statt des Fensters von Windows.
/// </summary>
public static class Namensabfrage
{
    public static string? Fragen(Window besitzer, string vorschlag)
    {
        var eingabe = new TextBox
        {
            Text = vorschlag,
            Padding = new Thickness(6, 4, 6, 4),
            FontSize = 14,
            Margin = new Thickness(0, 0, 0, 12),
        };

        // IsDefault lets Enter fire this Click. IsCancel on abbrechen lets Escape close with
        // DialogResult false, so that button needs no handler.
        var ok = new Button { Content = "Speichern", IsDefault = true,
            Padding = new Thickness(14, 4, 14, 4) };
        var abbrechen = new Button { Content = "Abbrechen", IsCancel = true,
            Padding = new Thickness(14, 4, 14, 4), Margin = new Thickness(8, 0, 0, 0) };

        var knoepfe = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
        };
        knoepfe.Children.Add(ok);
        knoepfe.Children.Add(abbrechen);

        var rumpf = new StackPanel { Margin = new Thickness(16) };
        rumpf.Children.Add(new TextBlock
        {
            Text = "Name der Ansicht",
            Margin = new Thickness(0, 0, 0, 6),
            Foreground = (Brush)Application.Current.Resources["MutedBrush"],
        });
        rumpf.Children.Add(eingabe);
        rumpf.Children.Add(knoepfe);

        var fenster = new Window
        {
            Title = "Ansicht speichern",
            Owner = besitzer,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            SizeToContent = SizeToContent.Height,
            Width = 380,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            Background = (Brush)Application.Current.Resources["BgBrush"],
            Content = rumpf,
        };

        // Only this handler sets DialogResult true, which ends ShowDialog with a confirmation.
        ok.Click += (_, _) => fenster.DialogResult = true;
        // Selection and focus wait for Loaded, once the box is shown and can take keyboard focus.
        // Selecting everything lets typing replace the suggestion at once.
        fenster.Loaded += (_, _) =>
        {
            eingabe.SelectAll();
            eingabe.Focus();
            Keyboard.Focus(eingabe);
        };

        // Example: confirming "  Anflug " returns "Anflug"; confirming "   " returns null just
        // like cancelling.
        return fenster.ShowDialog() == true && eingabe.Text.Trim().Length > 0
            ? eingabe.Text.Trim()
            : null;
    }
}
