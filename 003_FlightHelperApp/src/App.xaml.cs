using System.Linq;
using FlightHelper.App.Diagnostics;
using FlightHelper.App.Settings;
using System.Windows;
using System.Windows.Threading;

namespace FlightHelper.App;

/// <summary>
/// Anwendungslebenszeit: Einstellungen laden und speichern, Fehler protokollieren, Farbschema anwenden.
/// </summary>
public partial class App : Application
{
    /// <summary>Einstellungen für die Lebensdauer des Programms.</summary>
    public static AppSettings Settings { get; private set; } = new();

    /// <summary>Wahr, wenn die Anwendung mit <c>--demo</c> gestartet wurde.</summary>
    public static bool StartInDemoMode { get; private set; }

    /// <summary>Wahr, wenn das Programm beim Beenden gleich wieder starten soll (nach dem Sprachwechsel).</summary>
    public static bool NeuStarten { get; set; }

    protected override void OnStartup(StartupEventArgs e)
    {
        StartInDemoMode = e.Args.Any(a => a.Equals("--demo", StringComparison.OrdinalIgnoreCase));
        Settings = SettingsStore.Load();

        DispatcherUnhandledException += OnDispatcherException;
        AppDomain.CurrentDomain.UnhandledException += (_, args) => CrashLog.Write("AppDomain", args.ExceptionObject as Exception);
        Darstellung.Farbwerk.Anwenden(Settings.Darstellung.Schema());

        base.OnStartup(e);
    }

    private static void OnDispatcherException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        CrashLog.Write("Oberfläche", e.Exception);
        e.Handled = true; // die Sitzung bleibt offen; der Eintrag im Fehlerprotokoll bleibt
    }

    protected override void OnExit(ExitEventArgs e)
    {
        SettingsStore.Save(Settings);
        if (NeuStarten && Environment.ProcessPath is { } programm)
        {
            // Same arguments again, so a demo session restarts as a demo session.
            var start = new System.Diagnostics.ProcessStartInfo(programm);
            foreach (var argument in Environment.GetCommandLineArgs().Skip(1)) start.ArgumentList.Add(argument);
            System.Diagnostics.Process.Start(start);
        }
        base.OnExit(e);
    }
}
