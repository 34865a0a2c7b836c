using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GenericGrpcStandard.Attributes;
using GenericGrpcStandard.Client;
using GenericGrpcStandard.Service;
using Protos;

namespace Example
{
	/// <summary>
	/// A text service, exposed through the generic gRPC service as "Text".
	/// </summary>
	[GrpcService("Text")]
	public class TextService
	{
		/// <summary>Gives the text upper-cased.</summary>
		[GrpcServiceMethod("Upper")]
		public StringValue Upper(StringValue text) => new StringValue { Value = text.Value.ToUpperInvariant() };

		/// <summary>Gives each space-separated word of the text on its own.</summary>
		[GrpcServiceMethod("Words", Streamed = true)]
		public IEnumerable<StringValue> Words(StringValue text) =>
			text.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(word => new StringValue { Value = word });
	}

	/// <summary>
	/// Serves <see cref="TextService" /> on localhost and calls it through <see cref="GenericClient" />.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			// Port 0 makes the server pick a free port. The actual port is read back only after
			// Start.
			var server = new Server
			{
				Services = { GenericTransport.BindService(new GenericService(new TextService())) },
				Ports = { new ServerPort("localhost", 0, ServerCredentials.Insecure) }
			};
			server.Start();
			// BoundPort is set only once the server has started, so the channel must be made after
			// Start.
			var channel = new Channel("localhost", server.Ports.First().BoundPort, ChannelCredentials.Insecure);

			var client = new GenericClient();
			// With no arguments the text is empty. Upper then prints an empty line, and Words
			// yields nothing because empty entries are removed.
			var text = new StringValue { Value = string.Join(" ", args) };
			Console.WriteLine(client.Invoke<StringValue, StringValue>(channel, "Text", "Upper", text).Value);
			foreach (StringValue word in client.InvokeStreamed<StringValue, StringValue>(channel, "Text", "Words", text, CancellationToken.None))
				Console.WriteLine(word.Value);

			// The client channel is shut down before the server it talks to.
			channel.ShutdownAsync().Wait();
			server.ShutdownAsync().Wait();
		}
	}
}
