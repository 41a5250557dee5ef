using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using FlightHelper.App.Settings;

namespace FlightHelper.App.Windows;

/// <summary>
/// Ein kleines rahmenloses Fenster, das genau eine Cockpit-Anzeige (<see cref="OverlayArt"/>)
/// zeigt. Wird vom <see cref="OverlayManager"/> gebaut, der auch entscheidet, ob es
/// bedienbar (ziehbar) oder durchklickbar ist.
///
/// Durchklickbar wird das Fenster über erweiterte Fensterstile:
/// <c>WS_EX_TRANSPARENT</c> (Klicks gehen durch) zusammen mit <c>WS_EX_NOACTIVATE</c>
/// (kapert den Fokus nicht) und <c>WS_EX_TOOLWINDOW</c> (taucht nicht in der Alt-Tab-Leiste
/// auf). Entsperren nimmt <c>WS_EX_TRANSPARENT</c> heraus, sodass das Fenster gezogen
/// werden kann.
/// </summary>
public partial class OverlayWindow : Window
{
    private readonly OverlayArt _art;
    private bool _bearbeiten;
    private double _skalierung = 1.0;

    public OverlayWindow(OverlayArt art, object datenquelle)
    {
        InitializeComponent();
        _art = art;
        DataContext = datenquelle;
        Title = "Overlay — " + art.Klartext();
        Inhalt(art).Visibility = Visibility.Visible;
        Width = Standardbreite(art);
    }

    public OverlayArt Art => _art;

    /// <summary>Skalierung des Inhalts, begrenzt auf 0,5 bis 2.</summary>
    public double Skalierung
    {
        get => _skalierung;
        set
        {
            _skalierung = Math.Clamp(value, 0.5, 2.0);
            Rahmen.LayoutTransform = Math.Abs(_skalierung - 1.0) < 0.001 ? Transform.Identity : new ScaleTransform(_skalierung, _skalierung);
            Width = Standardbreite(_art) * _skalierung;
        }
    }

    /// <summary>Umschalten zwischen bedienbar (ziehbar, Rahmen in Akzentfarbe) und
    /// durchgelassen (Klick geht ins Fenster darunter).</summary>
    public bool Bearbeiten
    {
        get => _bearbeiten;
        set
        {
            _bearbeiten = value;
            Rahmen.BorderBrush = value
                ? (Brush)FindResource("AccentBrush")
                : new SolidColorBrush(Color.FromArgb(89, 38, 49, 61));
            DurchlaessigkeitSetzen();
        }
    }

    /// <summary>Gemerkte Lage wiederherstellen oder die Startlage am linken Rand nehmen.
    /// Liegt die gemerkte Lage außerhalb des virtuellen Bildschirms, wird das Fenster
    /// hereingeholt.</summary>
    public void LageWiederherstellen(WindowPlacementSetting? lage, double standardTop)
    {
        DurchlaessigkeitSetzen();
        if (lage is not null && lage.Width >= 80)
        {
            Left = lage.Left;
            Top = lage.Top;
            AufDenSchirmHolen();
        }
        else
        {
            Left = SystemParameters.WorkArea.Left + 24;
            Top = standardTop;
        }
    }

    private void AufDenSchirmHolen()
    {
        var links = SystemParameters.VirtualScreenLeft;
        var oben = SystemParameters.VirtualScreenTop;
        var rechts = links + SystemParameters.VirtualScreenWidth;
        var unten = oben + SystemParameters.VirtualScreenHeight;

        Left = Math.Clamp(Left, links, Math.Max(links, rechts - 60));
        Top = Math.Clamp(Top, oben, Math.Max(oben, unten - 60));
    }

    /// <summary>Wo das Fenster gerade steht, als Wert aus den Einstellungen.</summary>
    public WindowPlacementSetting Lage() => new()
    {
        Left = (int)Left,
        Top = (int)Top,
        Right = (int)(Left + Width),
        Bottom = (int)(Top + ActualHeight)
    };

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        DurchlaessigkeitSetzen();
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        // Gewinnt das Fenster trotzdem einmal den Fokus, werden die erweiterten
        // Stile erneut gesetzt.
        DurchlaessigkeitSetzen();
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        if (_bearbeiten && e.ButtonState == MouseButtonState.Pressed) DragMove();
    }

    /// <summary>Die erweiterten Fensterstile setzen (siehe Typkommentar).</summary>
    private void DurchlaessigkeitSetzen()
    {
        var handle = new WindowInteropHelper(this).Handle;
        if (handle == IntPtr.Zero) return;

        var neu = GetWindowLong(handle, GwlExstyle) | WsExNoactivate | WsExToolwindow;
        SetWindowLong(handle, GwlExstyle, _bearbeiten ? (neu & ~WsExTransparent) : (neu | WsExTransparent));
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
        _ => InhaltSinkflug
    };

    /// <summary>Standardbreite je Art, damit ein eben erst aufgegangenes Fenster nicht
    /// auf seine natürliche Breite zurückfällt.</summary>
    private static double Standardbreite(OverlayArt art) => art switch
    {
        OverlayArt.Checkliste or OverlayArt.Funkspruch => 420,
        OverlayArt.Streifen => 230,
        OverlayArt.Geschwindigkeiten => 340,
        OverlayArt.Sinkflug => 320,
        OverlayArt.Anflugkarte => 300,
        OverlayArt.Landehilfe => 380,
        OverlayArt.Windrose => 240,
        OverlayArt.Triebwerk => 210,
        OverlayArt.Kraftstoff => 250,
        OverlayArt.Schalterfeld => 300,
        _ => 260
    };

    [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
    private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
    private static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

    private const int GwlExstyle = -20;
    private const uint WsExTransparent = 0x20;
    private const uint WsExNoactivate = 0x08000000;
    private const uint WsExToolwindow = 0x80;
}
