/*
 * Runs a minimal HTTP responder on the loopback address. Start binds the listener and starts an
 * accept loop, and each connection is handled on its own task, which reads one request, answers
 * with JSON and closes the connection. The path from the request line chooses the action:
 * /befehl/<name> runs the matching AppCommand through RemoteControl, and /status serializes the
 * object that the status factory builds on the UI thread. Requests that carry browser headers are
 * refused before any routing. Dispose cancels the shared token and stops the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;

namespace FlightHelper.App.Remote;

/// Kleiner lokaler Server auf dem Loopback: nimmt Befehle unter /befehl/ an und
/// liefert unter /status den aktuellen Zustand als JSON.
public sealed class LocalServer : IDisposable
{
    /// <summary>
    /// Bound only to IPAddress.Loopback, so only programs on this machine can connect.
    /// </summary>
    public const int Port = 8731;
    private readonly RemoteControl _remote;
    private readonly Func<object> _statusFactory;
    private TcpListener? _listener;
    private readonly CancellationTokenSource _stop = new();
    /// <summary>
    /// Holds the message of the exception that made Start fail, and stays empty otherwise.
    /// </summary>
    public string Problem { get; private set; } = string.Empty;

    public LocalServer(RemoteControl remote, Func<object> statusFactory)
    {
        _remote = remote;
        _statusFactory = statusFactory;
    }

    public bool IsRunning { get; private set; }

    public void Start()
    {
        try
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Start();
            IsRunning = true;
            // The accept loop runs on the thread pool without being awaited, so Start returns at
            // once.
            _ = Task.Run(AcceptLoop);
        }
        catch (Exception error)
        {
            // Any failure to create or start the listener leaves IsRunning false and the reason in
            // Problem.
            Problem = error.Message;
            IsRunning = false;
        }
    }

    private async Task AcceptLoop()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            // Cancellation, or Stop in Dispose, throws here and ends the loop.
            try { client = await _listener!.AcceptTcpClientAsync(_stop.Token); }
            catch { break; }
            // Each connection gets its own task, so a slow client does not hold up further
            // accepts.
            _ = Task.Run(() => Handle(client));
        }
    }

    private async Task Handle(TcpClient client)
    {
        // The connection is disposed after handling, even when an exception is swallowed below.
        using (client)
        try
        {
            using var stream = client.GetStream();
            var buffer = new byte[2048];
            // Only the first read, at most 2048 bytes, is examined, so the request line and
            // headers have to arrive in it.
            var read = await stream.ReadAsync(buffer, _stop.Token);
            if (read <= 0) return;
            var request = Encoding.UTF8.GetString(buffer, 0, read);
            var path = FirstLinePath(request);
            // This check comes before routing, so a refused request neither runs a command nor
            // reads the status.
            if (FromWebPage(request))
            {
                await Write(stream, "{\"ok\":false}", "403 Forbidden");
            }
            else if (path.StartsWith("/befehl/", StringComparison.OrdinalIgnoreCase))
            {
                // For example "/befehl/Start/" gives "Start", which is matched against AppCommand
                // without regard to case.
                var name = path["/befehl/".Length..].Trim('/');
                if (Enum.TryParse(name, ignoreCase: true, out AppCommand command))
                {
                    _remote.Execute(command);
                    await Write(stream, "{\"ok\":true}");
                }
                else
                {
                    await Write(stream, "{\"ok\":false,\"fehler\":\"unbekannter Befehl\"}", "400 Bad Request");
                }
            }
            else if (path.StartsWith("/status", StringComparison.OrdinalIgnoreCase))
            {
                // The factory runs on the UI thread through the Dispatcher. With no Application
                // running, an empty object is serialized as "{}".
                var status = Application.Current?.Dispatcher.Invoke(_statusFactory) ?? new { };
                await Write(stream, JsonSerializer.Serialize(status));
            }
            else
            {
                await Write(stream, "{\"ok\":false}", "404 Not Found");
            }
        }
        catch { }
    }

    private static string FirstLinePath(string request)
    {
        // For example "GET /status HTTP/1.1" gives "/status", with percent escapes decoded. A line
        // with fewer than two parts gives "" and ends in 404.
        var line = request.Split(['\r', '\n']).FirstOrDefault() ?? string.Empty;
        var parts = line.Split(' ');
        return parts.Length < 2 ? string.Empty : Uri.UnescapeDataString(parts[1]);
    }

    /// Ein Browser schickt bei Anfragen einer Webseite Origin oder Sec-Fetch-Site mit; die
    /// Stream Deck und andere Programme schicken keins von beiden. So löst keine fremde Seite
    /// Befehle aus oder liest den Zustand.
    private static bool FromWebPage(string request) =>
        request.Split(['\r', '\n']).Skip(1).Any(line =>
            line.StartsWith("Origin:", StringComparison.OrdinalIgnoreCase)
            || (line.StartsWith("Sec-Fetch-Site:", StringComparison.OrdinalIgnoreCase) && line[15..].Trim() != "none"));

    private static async Task Write(NetworkStream stream, string json, string status = "200 OK")
    {
        var body = Encoding.UTF8.GetBytes(json);
        // Content-Length and "Connection: close" tell the client where the body ends and that no
        // further request is read on this socket.
        var head = Encoding.UTF8.GetBytes(
            $"HTTP/1.1 {status}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {body.Length}\r\nAccess-Control-Allow-Origin: *\r\nConnection: close\r\n\r\n");
        await stream.WriteAsync(head);
        await stream.WriteAsync(body);
        await stream.FlushAsync();
    }

    public void Dispose()
    {
        try
        {
            // Stopping the listener ends AcceptLoop, and the cancelled token also ends reads that
            // are still pending in Handle.
            _stop.Cancel();
            _listener?.Stop();
        }
        catch { }
        finally
        {
            IsRunning = false; _stop.Dispose();
        }
    }
}
