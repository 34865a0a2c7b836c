/*
 * Checks that each of the five GenericClient call forms rejects a missing argument with
 * ArgumentNullException. The cases cover a null channel, a blank service name, a null input and a
 * null setup delegate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GenericGrpcStandard.Client;
using Xunit;

namespace GenericGrpcStandard.Tests
{
	public class GenericClientArgumentTests
	{
		[Fact]
		public async Task EachCallThrowsForAMissingArgument()
		{
			var client = new GenericClient();
			// The channel is needed only so that the argument under test is the sole bad one; no
			// server is started here.
			var channel = new Channel("localhost:1", ChannelCredentials.Insecure);
			var input = new StringValue();

			Assert.Throws<ArgumentNullException>(() => client.Invoke<StringValue, StringValue>(null, "Text", "Upper", input));
			// A service name of a single space is expected to count as missing.
			await Assert.ThrowsAsync<ArgumentNullException>(() => client.InvokeAsync<StringValue, StringValue>(channel, " ", "Upper", input));
			Assert.Throws<ArgumentNullException>(() => client.InvokeStreamed<StringValue, StringValue>(channel, "Text", "Words", null, CancellationToken.None));
			await Assert.ThrowsAsync<ArgumentNullException>(() => client.InvokeStreamedAsync<StringValue, StringValue>(null, "Text", "Words", input, CancellationToken.None));
			await Assert.ThrowsAsync<ArgumentNullException>(() => client.InvokeStreamedLookupAsync<StringValue, StringValue>(
				"key", "Text", "Words", input, null, key => Task.CompletedTask, CancellationToken.None));
		}
	}
}
