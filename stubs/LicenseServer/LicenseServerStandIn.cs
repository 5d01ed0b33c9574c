// Stands in for the licence server (api/3/user, user-extend, dongles). It listens on loopback only
// and answers every request with {"error": …}: activation and renewal fail and the grade stays Free.
// Point AuthenticationOption.LicenseServer at Address to use it.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace LicenseServer;

public sealed class LicenseServerStandIn : IDisposable
{
    public const string Refusal = "ライセンスサーバーの代役です。ライセンスは発行しません。";

    private readonly HttpListener _listener = new();

    /// <summary>
    /// Starts on 127.0.0.1 at the given port, or at a free one when the port is 0.
    /// </summary>
    public LicenseServerStandIn(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        Address = new Uri($"http://127.0.0.1:{port}/");
        _listener.Prefixes.Add(Address.ToString());
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public Uri Address { get; }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { error = Refusal }));
            context.Response.StatusCode = 403;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
