/*
 * Registers the bindable properties of a tile with label, value, note, value brush, wrap and size
 * switches, and an optional command button. The class holds no logic beyond the registration and
 * loading its markup, so the markup decides what each property changes on screen.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace FlightHelper.App.Controls;

/// <summary>
/// Eine Kachel mit Bezeichnung und Wert, dazu eine Anmerkung und ein Knopf,
/// der nur erscheint, wenn ein Befehl gesetzt ist.
/// </summary>
public partial class InfoTile : UserControl
{
    /// <summary>
    /// Each property is registered under nameof of its wrapper, so the name used in bindings
    /// matches the property.
    /// </summary>
    public static readonly DependencyProperty LabelProperty =
        DependencyProperty.Register(nameof(Label), typeof(string), typeof(InfoTile), new PropertyMetadata(string.Empty));

    /// <summary>
    /// The value defaults to an em dash, so a tile without a value still shows a placeholder.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(string), typeof(InfoTile), new PropertyMetadata("—"));

    public static readonly DependencyProperty NoteProperty =
        DependencyProperty.Register(nameof(Note), typeof(string), typeof(InfoTile), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Null means no brush is set here, so the markup decides the default look.
    /// </summary>
    public static readonly DependencyProperty ValueBrushProperty =
        DependencyProperty.Register(nameof(ValueBrush), typeof(Brush), typeof(InfoTile), new PropertyMetadata(null));

    public static readonly DependencyProperty WrapValueProperty =
        DependencyProperty.Register(nameof(WrapValue), typeof(bool), typeof(InfoTile), new PropertyMetadata(false));

    public static readonly DependencyProperty KleinProperty =
        DependencyProperty.Register(nameof(Klein), typeof(bool), typeof(InfoTile), new PropertyMetadata(false));

    /// <summary>
    /// Null by default; the summary ties the button's visibility to this command being set.
    /// </summary>
    public static readonly DependencyProperty ActionCommandProperty =
        DependencyProperty.Register(nameof(ActionCommand), typeof(ICommand), typeof(InfoTile), new PropertyMetadata(null));

    /// <summary>
    /// The button caption defaults to "Setzen" when none is given.
    /// </summary>
    public static readonly DependencyProperty ActionTextProperty =
        DependencyProperty.Register(nameof(ActionText), typeof(string), typeof(InfoTile), new PropertyMetadata("Setzen"));

    public static readonly DependencyProperty ActionTipProperty =
        DependencyProperty.Register(nameof(ActionTip), typeof(string), typeof(InfoTile), new PropertyMetadata(string.Empty));

    /// <summary>
    /// The wrappers only call GetValue and SetValue. Bindings and styles set values through the
    /// property system directly and skip these setters, so logic added here would not run on bound
    /// updates.
    /// </summary>
    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public string Value
    {
        get => (string)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public string Note
    {
        get => (string)GetValue(NoteProperty);
        set => SetValue(NoteProperty, value);
    }

    public Brush ValueBrush
    {
        get => (Brush)GetValue(ValueBrushProperty);
        set => SetValue(ValueBrushProperty, value);
    }

    public bool WrapValue
    {
        get => (bool)GetValue(WrapValueProperty);
        set => SetValue(WrapValueProperty, value);
    }

    public bool Klein
    {
        get => (bool)GetValue(KleinProperty);
        set => SetValue(KleinProperty, value);
    }

    public ICommand ActionCommand
    {
        get => (ICommand)GetValue(ActionCommandProperty);
        set => SetValue(ActionCommandProperty, value);
    }

    public string ActionText
    {
        get => (string)GetValue(ActionTextProperty);
        set => SetValue(ActionTextProperty, value);
    }

    public string ActionTip
    {
        get => (string)GetValue(ActionTipProperty);
        set => SetValue(ActionTipProperty, value);
    }

    /// <summary>
    /// Only loads the markup; all defaults come from the registrations above.
    /// </summary>
    public InfoTile()
    {
        InitializeComponent();
    }
}
