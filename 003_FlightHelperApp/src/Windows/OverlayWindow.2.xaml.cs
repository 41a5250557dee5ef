using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using FlightHelper.App.Settings;

namespace FlightHelper.App.Windows;

/// <summary>
/// Ein einzelnes Overlay-Fenster über dem Simulator.
///
/// Im Bearbeiten‑Modus ist es verschiebbar und klickbar; sonst geht jeder
/// Mausklick hindurch in den Simulator, es nimmt der Sim keinen Fokus weg und
/// taucht in der Alt‑Tab‑Liste nicht auf.
/// </summary>
public partial class OverlayWindow : Window
{
    private const int GwlExstyle = -20;
    private const uint WsExTransparent = 0x00000020; // Klicks gehen durch
    private const uint WsExNoactivate = 0x08000000;  // holt keinen Fokus
    private const uint WsExToolwindow = 0x00000080;  // nicht in Alt‑Tab

    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint GetWindowLong(nint hWnd, int nIndex);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint SetWindowLong(nint hWnd, int nIndex, uint dwNewLong);

    private readonly OverlayArt _art;
    private bool _bearbeiten;
    private double _skalierung = 1.0;

    public OverlayWindow(OverlayArt art, object datenquelle)
    {
        InitializeComponent();
        _art = art;
        DataContext = datenquelle;
        Title = "Overlay — " + OverlayArtNamen.Klartext(art);
        Inhalt(art).Visibility = Visibility.Visible;
        Width = Standardbreite(art);
    }

    /// <summary>Die Sicht, die dieses Fenster zeigt.</summary>
    public OverlayArt Art => _art;

    /// <summary>Skalierung in Gehäuse und Schrift; 1,0 = wie gestaltet.</summary>
    public double Skalierung
    {
        get => _skalierung;
        set
        {
            _skalierung = Math.Clamp(value, 0.5, 2.0);
            // LayoutTransform skaliert samt Umbruch und misst die Höhe neu,
            // RenderTransform luesse den Rahmen beim Wachsen ueber den Rand.
            Rahmen.LayoutTransform = Math.Abs(_skalierung - 1.0) < 0.001
                ? Transform.Identity
                : new ScaleTransform(_skalierung, _skalierung);
            Width = Standardbreite(_art) * _skalierung;
        }
    }

    /// <summary>Rahmen zeichnen und Klicks aufnehmen, zum Ausrichten.</summary>
    public bool Bearbeiten
    {
        get => _bearbeiten;
        set
        {
            _bearbeiten = value;
            Rahmen.BorderBrush = value
                ? (Brush)FindResource("AccentBrush")
                : new SolidColorBrush(Color.FromArgb(0x59, 0x26, 0x31, 0x3D));
            DurchlaessigkeitSetzen();
        }
    }

    /// <summary>Lage einsetzen: an den gemerkten Platz, auf einen angeschlossenen Schirm gezogen; sonst an den linken Rand des Arbeitsbereichs.</summary>
    public void LageWiederherstellen(WindowPlacementSetting? lage, double standardTop)
    {
        DurchlaessigkeitSetzen();
        if (lage is not null && lage.Width >= 80)
        {
            Left = lage.Left;
            Top = lage.Top;
            AufDenSchirmHolen();
            return;
        }
        Left = SystemParameters.WorkArea.Left + 24;
        Top = standardTop;
    }

    /// <summary>Den gemerkten Platz auf eine Ecke ziehen, die auf einem angeschlossenen Schirm liegt.</summary>
    private void AufDenSchirmHolen()
    {
        double links = SystemParameters.VirtualScreenLeft;
        double oben = SystemParameters.VirtualScreenTop;
        double rechts = links + SystemParameters.VirtualScreenWidth;
        double unten = oben + SystemParameters.VirtualScreenHeight;
        Left = Math.Clamp(Left, links, Math.Max(links, rechts - 60));
        Top = Math.Clamp(Top, oben, Math.Max(oben, unten - 60));
    }

    public WindowPlacementSetting Lage() => new()
    {
        Left = (int)Left, Top = (int)Top,
        Right = (int)(Left + Width), Bottom = (int)(Top + ActualHeight),
    };

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        DurchlaessigkeitSetzen();
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        DurchlaessigkeitSetzen();
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        if (_bearbeiten && e.ButtonState == MouseButtonState.Pressed) DragMove();
    }

    private void DurchlaessigkeitSetzen()
    {
        var griff = new WindowInteropHelper(this).Handle;
        if (griff == nint.Zero) return;

        var ex = GetWindowLong(griff, GwlExstyle) | WsExNoactivate | WsExToolwindow;
        if (_bearbeiten) ex &= ~WsExTransparent;
        else ex |= WsExTransparent;
        SetWindowLong(griff, GwlExstyle, ex);
    }

    private Panel Inhalt(OverlayArt art) => art switch
    {
        OverlayArt.Checkliste => InhaltCheckliste,
        OverlayArt.Funkspruch => InhaltFunkspruch,
        OverlayArt.FunkUndQnh => InhaltFunkQnh,
        OverlayArt.Streifen => InhaltStreifen,
        OverlayArt.Geschwindigkeiten => InhaltGeschwindigkeiten,
        OverlayArt.Anflugkarte => InhaltAnflugkarte,
        OverlayArt.Landehilfe => InhaltLandehilfe,
        OverlayArt.Windrose => InhaltWindrose,
        OverlayArt.Triebwerk => InhaltTriebwerk,
        OverlayArt.Kraftstoff => InhaltKraftstoff,
        OverlayArt.Schalterfeld => InhaltSchalter,
        _ => InhaltSinkflug,
    };

    private static double Standardbreite(OverlayArt art) => art switch
    {
        OverlayArt.Checkliste => 420,
        OverlayArt.Funkspruch => 420,
        OverlayArt.Streifen => 230,
        OverlayArt.Geschwindigkeiten => 340,
        OverlayArt.Sinkflug => 320,
        OverlayArt.Anflugkarte => 300,
        OverlayArt.Landehilfe => 380,
        OverlayArt.Windrose => 240,
        OverlayArt.Triebwerk => 210,
        OverlayArt.Kraftstoff => 250,
        OverlayArt.Schalterfeld => 300,
        _ => 260,
    };

}
