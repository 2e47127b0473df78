using Solvonex.Core.Network;
using System.Net;
using System.Text;

namespace Solvonex.Core.Tests;

public class HttpClientServiceTests
{
    public record Item(string Name, int Count);

    private sealed class LastProgress : IProgress<long>
    {
        public long Value;
        public void Report(long value) => Value = value;
    }

    private static readonly byte[] Payload = Enumerable.Range(0, 50000).Select(i => (byte)(i * 7)).ToArray();

    private static LocalServer ServePayload() => new(context => LocalServer.Reply(context.Response, Payload, "application/octet-stream"));

    [Fact]
    public async Task GetSendsTokenOnceAndReadsJsonOfOtherCasing()
    {
        string[]? tokens = null;
        using var server = new LocalServer(context =>
        {
            tokens = context.Request.Headers.GetValues("X-API-Token");
            return LocalServer.Reply(context.Response, Encoding.UTF8.GetBytes("{\"NAME\":\"widget\",\"count\":3}"));
        });
        using var client = new HttpClientService(TimeSpan.FromSeconds(10));
        client.SetApiToken("first");
        client.SetApiToken("second");

        var item = await client.GetAsync<Item>(server.Url);

        Assert.Equal(new Item("widget", 3), item);
        Assert.Equal(new[] { "second" }, tokens);
    }

    [Fact]
    public async Task PostSendsJsonAndReadsJsonAnswer()
    {
        string? contentType = null, body = null;
        using var server = new LocalServer(async context =>
        {
            contentType = context.Request.ContentType;
            body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            await LocalServer.Reply(context.Response, Encoding.UTF8.GetBytes("{\"name\":\"saved\",\"count\":4}"));
        });
        using var client = new HttpClientService(TimeSpan.FromSeconds(10));

        var answer = await client.PostAsync<Item, Item>(server.Url, new Item("widget", 3));

        Assert.Equal(new Item("saved", 4), answer);
        Assert.StartsWith("application/json", contentType);
        Assert.Equal("{\"Name\":\"widget\",\"Count\":3}", body);
    }

    [Fact]
    public async Task DownloadBytesReturnsWholeBodyAndReportsItsLength()
    {
        using var server = ServePayload();
        using var client = new HttpClientService(TimeSpan.FromSeconds(10));
        var progress = new LastProgress();

        var bytes = await client.DownloadBytesAsync(server.Url, progress);

        Assert.Equal(Payload, bytes);
        Assert.Equal(Payload.Length, progress.Value);
    }

    [Fact]
    public async Task DownloadFileCreatesMissingFolder()
    {
        using var server = ServePayload();
        using var client = new HttpClientService(TimeSpan.FromSeconds(10));
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        var path = Path.Combine(folder, "sub", "file.bin");
        try
        {
            await client.DownloadFileAsync(server.Url, path);

            Assert.Equal(Payload, File.ReadAllBytes(path));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public async Task RetriesAfterServerError()
    {
        var requests = 0;
        using var server = new LocalServer(context =>
        {
            if (Interlocked.Increment(ref requests) == 1)
            {
                context.Response.StatusCode = 500;
                return Task.CompletedTask;
            }
            return LocalServer.Reply(context.Response, Encoding.UTF8.GetBytes("{\"name\":\"late\",\"count\":1}"));
        });
        using var client = new HttpClientService(TimeSpan.FromSeconds(10));

        Assert.Equal(new Item("late", 1), await client.GetAsync<Item>(server.Url));
        Assert.Equal(2, requests);
    }

    [Fact]
    public async Task WrapsLastFailureWhenEveryAttemptFails()
    {
        using var server = new LocalServer(context =>
        {
            context.Response.StatusCode = 500;
            return Task.CompletedTask;
        });
        using var client = new HttpClientService(TimeSpan.FromSeconds(10), maxRetries: 2);

        var error = await Assert.ThrowsAsync<Exception>(() => client.GetAsync<Item>(server.Url));

        Assert.Equal("Request failed after 2 attempts", error.Message);
        Assert.IsType<HttpRequestException>(error.InnerException);
    }

    [Fact]
    public async Task StalledDownloadTimesOut()
    {
        using var server = new LocalServer(async context =>
        {
            context.Response.ContentLength64 = 100000;
            await context.Response.OutputStream.WriteAsync(Payload.AsMemory(0, 5));
            await context.Response.OutputStream.FlushAsync();
            await Task.Delay(TimeSpan.FromSeconds(20));
        });
        using var client = new HttpClientService(TimeSpan.FromSeconds(1), maxRetries: 1);

        var error = await Assert.ThrowsAsync<Exception>(() => client.DownloadBytesAsync(server.Url));

        Assert.IsAssignableFrom<TaskCanceledException>(error.InnerException);
    }
}
