/*
 * Declares service interfaces with no behavior of their own: providers of root and deployment
 * paths, an API provider giving per-service base URLs, certificate checks and a retry wrapper for
 * HTTP calls, a sender of mail by topic, and a stack that collects synchronous, asynchronous or
 * delegate disposals.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities;

public interface IRootPathProvider
{
    string RootPath { get; }
}

public interface IDeploymentPathProvider
{
    string DeploymentPath { get; }
}

public interface IApiProvider
{
    Uri GetServerBaseUrl(string serviceName, string version);

    RemoteCertificateValidationCallback RemoteCertificateValidationCallback { get; }

    Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool>? ServerCertificateValidationCallback { get; }

    Task<HttpResponseMessage> RetryPolicy(Func<int, CancellationToken, Task<HttpResponseMessage>> func, CancellationToken ct);
}

public interface IMailTopicSender
{
    void Send(string source, string topic, string text);
}

public interface IDisposableStack
{
    void Push(IDisposable disposable);

    void Push(IAsyncDisposable disposable);

    void Push(Func<ValueTask> disposeAsync);
}
