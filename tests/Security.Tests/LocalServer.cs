using System.Net;
using System.Net.Sockets;

namespace Solvonex.Core.Tests;

/// <summary>
/// An HTTP server on 127.0.0.1 that answers each request with the given handler
/// </summary>
public sealed class LocalServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public string Url { get; }

    public LocalServer(Func<HttpListenerContext, Task> handle)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();

        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                _ = Task.Run(async () =>
                {
                    await handle(context);
                    context.Response.Close();
                });
            }
        });
    }

    public static async Task Reply(HttpListenerResponse response, byte[] body, string contentType = "application/json")
    {
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        await response.OutputStream.WriteAsync(body);
    }

    public void Dispose()
    {
        _listener.Close();
    }
}
