using Solvonex.Core.Utils;
using System.Text.Json;

namespace Solvonex.Core.Network;

/// <summary>
/// HTTP client service with retry logic, timeout handling, and API token support
/// </summary>
public class HttpClientService : IDisposable
{
    private readonly HttpClient _httpClient;
    private readonly int _maxRetries;
    private readonly TimeSpan _timeout;

    /// <summary>
    /// maxRetries is the total number of attempts, not extra ones. With 0, every call throws at
    /// once with no inner exception.
    /// </summary>
    public HttpClientService(TimeSpan timeout, int maxRetries = 3)
    {
        _timeout = timeout;
        _maxRetries = maxRetries;
        
        // This timeout ends at the response headers; the downloads, which use ResponseHeadersRead,
        // bound each attempt's body reads by the same timeout themselves.
        _httpClient = new HttpClient
        {
            Timeout = timeout
        };
        
        // Set default headers
        _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("SolvonexLauncher/1.0");
    }

    /// <summary>
    /// Sets the API token for authentication
    /// </summary>
    public void SetApiToken(string token)
    {
        // Remove before Add so repeated calls replace the token instead of adding a second header
        // value.
        _httpClient.DefaultRequestHeaders.Remove("X-API-Token");
        _httpClient.DefaultRequestHeaders.Add("X-API-Token", token);
    }

    /// <summary>
    /// Performs a GET request and deserializes the response to type T
    /// </summary>
    public async Task<T> GetAsync<T>(string url)
    {
        return await ExecuteWithRetry(async () =>
        {
            Logger.Debug($"GET request to: {url}", "HttpClient");
            var response = await _httpClient.GetAsync(url);
            response.EnsureSuccessStatusCode();
            
            var content = await response.Content.ReadAsStringAsync();
            // Property matching is case-insensitive. The null-forgiving operator hides a JSON
            // "null" body, which yields a default T.
            return JsonSerializer.Deserialize<T>(content, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        });
    }

    /// <summary>
    /// Performs a POST request and deserializes response to type T
    /// </summary>
    public async Task<TResponse> PostAsync<TRequest, TResponse>(string url, TRequest data)
    {
        return await ExecuteWithRetry(async () =>
        {
            Logger.Debug($"POST request to: {url}", "HttpClient");
            var json = JsonSerializer.Serialize(data);
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            
            var response = await _httpClient.PostAsync(url, content);
            response.EnsureSuccessStatusCode();
            
            var responseContent = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<TResponse>(responseContent, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        });
    }

    /// <summary>
    /// Downloads a file and returns its bytes
    /// </summary>
    public async Task<byte[]> DownloadBytesAsync(string url, IProgress<long>? progress = null)
    {
        return await ExecuteWithRetry(async () =>
        {
            Logger.Debug($"Downloading bytes from: {url}", "HttpClient");
            // ResponseHeadersRead lets the body be streamed in 8 KB chunks so progress can be
            // reported while it arrives.
            using var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            
            var buffer = new byte[8192];
            var totalRead = 0L;
            
            using var contentStream = await response.Content.ReadAsStreamAsync();
            using var memoryStream = new MemoryStream();
            
            using var bodyTimeout = new CancellationTokenSource(_timeout);
            int bytesRead;
            while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, bodyTimeout.Token)) > 0)
            {
                await memoryStream.WriteAsync(buffer, 0, bytesRead);
                totalRead += bytesRead;
                // Reports the cumulative byte count, not a percentage, so the total stays unknown
                // to the caller.
                progress?.Report(totalRead);
            }
            
            return memoryStream.ToArray();
        });
    }

    /// <summary>
    /// Downloads a file with retry and timeout support and progress reporting
    /// </summary>
    public async Task DownloadFileAsync(string url, string destinationPath, IProgress<long>? progress = null)
    {
        await ExecuteWithRetry(async () =>
        {
            Logger.Info($"Downloading file from: {url} to: {destinationPath}", "HttpClient");
            
            var directory = Path.GetDirectoryName(destinationPath);
            // A bare file name has an empty directory part, and creating that would throw, so
            // creation is skipped.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();

            var buffer = new byte[8192];
            var totalRead = 0L;

            using var contentStream = await response.Content.ReadAsStreamAsync();
            // FileMode.Create truncates the file, so a retried attempt overwrites a partial
            // earlier download instead of appending to it.
            using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);

            using var bodyTimeout = new CancellationTokenSource(_timeout);
            int bytesRead;
            while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, bodyTimeout.Token)) > 0)
            {
                await fileStream.WriteAsync(buffer, 0, bytesRead);
                totalRead += bytesRead;
                progress?.Report(totalRead);
            }

            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Executes an async action with retry logic
    /// </summary>
    private async Task<T> ExecuteWithRetry<T>(Func<Task<T>> action)
    {
        Exception? lastException = null;
        
        // Only HttpRequestException and TaskCanceledException are retried; any other error, such
        // as a JSON failure, propagates on the first attempt.
        for (int attempt = 0; attempt < _maxRetries; attempt++)
        {
            try
            {
                return await action();
            }
            catch (HttpRequestException ex)
            {
                lastException = ex;
                Logger.Warning($"HTTP request failed (attempt {attempt + 1}/{_maxRetries}): {ex.Message}", "HttpClient");
                
                if (attempt < _maxRetries - 1)
                {
                    // Exponential backoff
                    await Task.Delay(TimeSpan.FromSeconds(Math.Pow(2, attempt)));
                }
            }
            catch (TaskCanceledException ex)
            {
                lastException = ex;
                Logger.Warning($"HTTP request timed out (attempt {attempt + 1}/{_maxRetries})", "HttpClient");
                
                if (attempt < _maxRetries - 1)
                {
                    await Task.Delay(TimeSpan.FromSeconds(Math.Pow(2, attempt)));
                }
            }
        }
        
        // Wraps the last failure as the inner exception, so callers see a plain Exception rather
        // than the HTTP type.
        throw new Exception($"Request failed after {_maxRetries} attempts", lastException);
    }

    public void Dispose()
    {
        _httpClient?.Dispose();
    }
}
