/*
 * Runs every GenericClient call form against a real server that hosts NumbersService behind
 * GenericService, checking results and how unknown services or methods fail. xUnit builds a new
 * class instance for each test, so each test starts its own server in the constructor and shuts it
 * down in Dispose. Double and Count both take the shared input three, giving 6 and 1, 2, 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GenericGrpcStandard.Attributes;
using GenericGrpcStandard.Client;
using GenericGrpcStandard.Service;
using Protos;
using Xunit;

namespace GenericGrpcStandard.Tests
{
	/// <summary>
	/// Served under the name "Numbers". GenericService matches both the method name and the
	/// Streamed flag, so Double answers only unary calls and Count only streamed ones.
	/// </summary>
	[GrpcService("Numbers")]
	public class NumbersService
	{
		[GrpcServiceMethod("Double")]
		public Int32Value Double(Int32Value number) => new Int32Value { Value = number.Value * 2 };

		/// <summary>
		/// Enumerable.Range(1, n) yields 1 through n, so an input of 3 streams 1, 2, 3.
		/// </summary>
		[GrpcServiceMethod("Count", Streamed = true)]
		public IEnumerable<Int32Value> Count(Int32Value number) =>
			Enumerable.Range(1, number.Value).Select(i => new Int32Value { Value = i });
	}

	/// <summary>
	/// Calls each GenericClient call through GenericService on a real Grpc.Core server on localhost.
	/// </summary>
	public class GenericServiceTests : IDisposable
	{
		private readonly Server server;
		private readonly Channel channel;
		private readonly GenericClient client = new GenericClient();
		private readonly Int32Value three = new Int32Value { Value = 3 };

		public GenericServiceTests()
		{
			// Port 0 lets the system pick a free port; BoundPort, read after Start, gives the port
			// it chose.
			server = new Server
			{
				Services = { GenericTransport.BindService(new GenericService(new NumbersService())) },
				Ports = { new ServerPort("localhost", 0, ServerCredentials.Insecure) }
			};
			server.Start();
			channel = new Channel("localhost", server.Ports.First().BoundPort, ChannelCredentials.Insecure);
		}

		public void Dispose()
		{
			channel.ShutdownAsync().Wait();
			server.ShutdownAsync().Wait();
		}

		/// <summary>
		/// ToArray reads the whole sequence, so the error tests call it to trigger the failures
		/// that streamed calls defer.
		/// </summary>
		private static int[] Values(IEnumerable<Int32Value> outputs) => outputs.Select(output => output.Value).ToArray();

		[Fact]
		public void Invoke()
		{
			Assert.Equal(6, client.Invoke<Int32Value, Int32Value>(channel, "Numbers", "Double", three).Value);
		}

		[Fact]
		public async Task InvokeAsync()
		{
			Assert.Equal(6, (await client.InvokeAsync<Int32Value, Int32Value>(channel, "Numbers", "Double", three)).Value);
		}

		[Fact]
		public void InvokeStreamed()
		{
			Assert.Equal(new[] { 1, 2, 3 }, Values(client.InvokeStreamed<Int32Value, Int32Value>(channel, "Numbers", "Count", three, CancellationToken.None)));
		}

		[Fact]
		public async Task InvokeStreamedAsync()
		{
			var outputs = await client.InvokeStreamedAsync<Int32Value, Int32Value>(channel, "Numbers", "Count", three, CancellationToken.None);
			Assert.Equal(new[] { 1, 2, 3 }, Values(outputs));
		}

		[Fact]
		public async Task InvokeStreamedLookupAsync()
		{
			var calls = new List<string>();
			var outputs = await client.InvokeStreamedLookupAsync<Int32Value, Int32Value>("key", "Numbers", "Count", three,
				key => { calls.Add("setup " + key); return Task.FromResult(channel); },
				key => { calls.Add("cleanup " + key); return Task.CompletedTask; },
				CancellationToken.None);

			Assert.Equal(new[] { 1, 2, 3 }, Values(outputs));
			// Setup and cleanup each run once with the lookup key, setup first.
			Assert.Equal(new[] { "setup key", "cleanup key" }, calls);
		}

		[Fact]
		public async Task UnknownServiceOrMethodThrowsInvalidOperation()
		{
			// The server answers NotFound for an unregistered service; the client is expected to
			// surface this as InvalidOperationException naming the service.
			var service = Assert.Throws<InvalidOperationException>(() => client.Invoke<Int32Value, Int32Value>(channel, "Letters", "Double", three));
			Assert.Contains("Letters", service.Message);
			// Count exists only as a streamed method, so a unary call finds no match.
			var method = Assert.Throws<InvalidOperationException>(() => client.Invoke<Int32Value, Int32Value>(channel, "Numbers", "Count", three));
			Assert.Contains("Count", method.Message);

			// A streamed call fails while its outputs are read.
			var streamed = client.InvokeStreamed<Int32Value, Int32Value>(channel, "Numbers", "Double", three, CancellationToken.None);
			Assert.IsType<RpcException>(Assert.Throws<InvalidOperationException>(() => Values(streamed)).InnerException);
			// The await itself succeeds; the failure appears only when the outputs are read.
			var streamedAsync = await client.InvokeStreamedAsync<Int32Value, Int32Value>(channel, "Numbers", "Double", three, CancellationToken.None);
			Assert.Throws<InvalidOperationException>(() => Values(streamedAsync));
			var lookup = await client.InvokeStreamedLookupAsync<Int32Value, Int32Value>("key", "Numbers", "Double", three,
				key => Task.FromResult(channel), key => Task.CompletedTask, CancellationToken.None);
			Assert.Throws<InvalidOperationException>(() => Values(lookup));
		}
	}
}
