// Stand-in for ServiceStack.Client's JsonServiceClient (not served): posts a request DTO as JSON to "{baseUrl}/json/reply/{DtoName}" and reads the JSON answer with ServiceStack.Text.
using System.Net.Http;
using System.Text;

namespace ServiceStack;

/// <summary>A request DTO whose answer is a <typeparamref name="TResponse"/>.</summary>
public interface IReturn<TResponse>
{
}

/// <summary>A request DTO with no answer.</summary>
public interface IReturnVoid
{
}

public class JsonServiceClient
{
	public JsonServiceClient(string baseUrl)
	{
		this.baseUrl = baseUrl.TrimEnd('/');
	}

	public TimeSpan? Timeout { get; set; }

	public TimeSpan? ReadWriteTimeout { get; set; }

	public TResponse Post<TResponse>(IReturn<TResponse> requestDto) => this.Send(requestDto).FromJson<TResponse>();

	public void Post(IReturnVoid requestDto) => this.Send(requestDto);

	/// <summary>Throws HttpRequestException when the service answers with an error status.</summary>
	private string Send(object requestDto)
	{
		using var http = new HttpClient { Timeout = this.Timeout ?? TimeSpan.FromSeconds(100) };
		using var content = new StringContent(requestDto.ToJson(), Encoding.UTF8, "application/json");
		using var response = http.Send(new HttpRequestMessage(HttpMethod.Post, $"{this.baseUrl}/json/reply/{requestDto.GetType().Name}") { Content = content });
		response.EnsureSuccessStatusCode();
		using var reader = new StreamReader(response.Content.ReadAsStream(), Encoding.UTF8);
		return reader.ReadToEnd();
	}

	private readonly string baseUrl;
}
