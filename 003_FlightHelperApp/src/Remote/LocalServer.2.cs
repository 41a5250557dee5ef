/*
 * Serves a minimal HTTP interface on loopback port 8731: each accepted connection gets its own
 * task, which reads one request, routes it by path and closes the connection. Requests carrying
 * browser headers are refused with 403. /befehl/<name> runs an AppCommand through RemoteControl,
 * and /status serializes the object from the status factory. Any other path gets 404. Dispose
 * cancels the shared token and stops the listener, which ends the accept loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace FlightHelper.App.Remote;

/// <summary>
/// Kleine lokale Schnittstelle auf dem Rechner: Befehle ausführen und den Status als JSON abfragen.
/// Der Server lauscht nur auf der Loopback-Adresse.
/// </summary>
public sealed class LocalServer : IDisposable
{
    /// <summary>
    /// If the port is taken, Start stores the exception message in Problem and leaves IsRunning
    /// false.
    /// </summary>
    public const int Port = 8731;

    private TcpListener? _listener;
    private readonly RemoteControl _remote;
    private readonly CancellationTokenSource _stop = new();
    private readonly Func<object> _statusFactory;

    public LocalServer(RemoteControl remote, Func<object> statusFactory)
    {
        _remote = remote;
        _statusFactory = statusFactory;
    }

    public string Problem { get; private set; } = string.Empty;

    public bool IsRunning { get; private set; }

    public void Start()
    {
        try
        {
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Start();
            IsRunning = true;
            // The accept loop runs detached, so Start returns at once.
            _ = Task.Run(AcceptLoop);
        }
        catch (Exception ex)
        {
            Problem = ex.Message;
            IsRunning = false;
        }
    }

    private async Task AcceptLoop()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                // Cancellation or a stopped listener throws here, and the break ends the loop.
                client = await _listener!.AcceptTcpClientAsync(_stop.Token);
            }
            catch (Exception)
            {
                break;
            }

            // Each client is handled on its own task, so a slow client does not hold up further
            // accepts.
            _ = Task.Run(() => Handle(client));
        }
    }

    private async Task Handle(TcpClient client)
    {
        using (client)
        {
            try
            {
                using var stream = client.GetStream();
                var buffer = new byte[2048];
                // The path and headers are taken from this single read of up to 2048 bytes.
                var length = await stream.ReadAsync(buffer, _stop.Token);
                // Zero bytes means the client closed without sending anything.
                if (length <= 0) return;

                var request = Encoding.UTF8.GetString(buffer, 0, length);
                var path = FirstLinePath(request);

                // Checked before routing, so a request from a web page never reaches a command.
                if (FromWebPage(request))
                {
                    await Write(stream, """{"ok":false}""", "403 Forbidden");
                    return;
                }

                if (path.StartsWith("/befehl/", StringComparison.OrdinalIgnoreCase))
                {
                    // "/befehl/xyz/" yields "xyz", which is parsed case-insensitively against
                    // AppCommand.
                    var name = path["/befehl/".Length..].Trim('/');
                    if (Enum.TryParse<AppCommand>(name, ignoreCase: true, out var command))
                    {
                        _remote.Execute(command);
                        await Write(stream, """{"ok":true}""");
                        return;
                    }

                    await Write(stream, """{"ok":false,"fehler":"unbekannter Befehl"}""", "400 Bad Request");
                    return;
                }

                if (path.StartsWith("/status", StringComparison.OrdinalIgnoreCase))
                {
                    // The factory runs on the UI thread through the dispatcher; without a current
                    // Application an empty object is sent, which serializes as {}.
                    var status = System.Windows.Application.Current?.Dispatcher.Invoke(_statusFactory)
                        ?? new { };
                    await Write(stream, JsonSerializer.Serialize(status));
                    return;
                }

                await Write(stream, """{"ok":false}""", "404 Not Found");
            }
            catch (Exception)
            {
                // Ein Verbindungsabbruch darf den Server nicht zu Fall bringen.
            }
        }
    }

    private static string FirstLinePath(string request)
    {
        // From a request line such as "GET /status HTTP/1.1" the second space-separated part,
        // "/status", is returned with percent escapes decoded.
        var line = request.Split('\r', '\n').FirstOrDefault() ?? string.Empty;
        var parts = line.Split(' ');
        return parts.Length >= 2 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
    }

    // Eine Webseite im Browser schickt Origin oder Sec-Fetch-Site mit, die Stream Deck keins davon.
    private static bool FromWebPage(string request) =>
        request.Split('\r', '\n').Skip(1).Any(line =>
            line.StartsWith("Origin:", StringComparison.OrdinalIgnoreCase)
            || (line.StartsWith("Sec-Fetch-Site:", StringComparison.OrdinalIgnoreCase) && line[15..].Trim() != "none"));

    private static async Task Write(NetworkStream stream, string json, string status = "200 OK")
    {
        var body = Encoding.UTF8.GetBytes(json);
        // Content-Length uses the UTF-8 byte count, not the string length, so umlauts in the JSON
        // are counted correctly.
        var header = Encoding.UTF8.GetBytes(
            $"HTTP/1.1 {status}\r\n" +
            "Content-Type: application/json; charset=utf-8\r\n" +
            $"Content-Length: {body.Length}\r\n" +
            "Access-Control-Allow-Origin: *\r\n" +
            "Connection: close\r\n\r\n");

        await stream.WriteAsync(header);
        await stream.WriteAsync(body);
        await stream.FlushAsync();
    }

    public void Dispose()
    {
        try
        {
            _stop.Cancel();
            _listener?.Stop();
        }
        catch (Exception)
        {
            // Der Server lässt sich beim Beenden nicht mehr stören.
        }
        finally
        {
            IsRunning = false;
            // The token source is disposed even if Cancel or Stop threw.
            _stop.Dispose();
        }
    }
}
