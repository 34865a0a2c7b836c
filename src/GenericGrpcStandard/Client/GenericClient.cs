using System;
using Google.Protobuf;
using Grpc.Core;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GenericGrpcStandard.Interfaces;
using GenericGrpcStandard.Translation;
using Protos;

namespace GenericGrpcStandard.Client
{
	/// <summary>
	/// Provides client access to an instantiated service implementing the
	/// GenericTransport gRPC interface.
	/// </summary>
	public class GenericClient : IGenericClient
	{
		/// <summary>
		/// Provides a synchronous link to a generic gRPC implementing service.
		/// </summary>
		/// <typeparam name="TInput">Input method parameter type.</typeparam>
		/// <typeparam name="TOutput">Output method return type.</typeparam>
		/// <param name="channel">The gRPC channel to the specified service.</param>
		/// <param name="serviceId">ServiceId of the target service.</param>
		/// <param name="methodId">MethodId of the target method.</param>
		/// <param name="input">The input parameters for the method call.</param>
		/// <returns>The method return value type is returned</returns>
		/// <exception cref="ArgumentNullException">If any required arguments are null.</exception>
		public TOutput Invoke<TInput, TOutput>(Channel channel, string serviceId, string methodId, TInput input)
			where TInput : IMessage<TInput>, new ()
			where TOutput : IMessage<TOutput>, new()
		{
            if (channel == default)
                throw new ArgumentNullException(nameof(channel));
            if (string.IsNullOrWhiteSpace(serviceId))
                throw new ArgumentNullException(nameof(serviceId));
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            IMessageTranslator<TInput> inputTranslator = new MessageTranslator<TInput>();
            IMessageTranslator<TOutput> outputTranslator = new MessageTranslator<TOutput>();
			try
			{

				// methodId goes into the request as given; unlike serviceId, it gets no blank
				// check here.
				var request = new ServiceRequest
				{
					Service = serviceId,
					Method = methodId,
					Param = inputTranslator.ToAny(input)
				};
				var client = new Protos.GenericTransport.GenericTransportClient(channel);
				// This call blocks the calling thread until the reply arrives. A non-OK status
				// surfaces as RpcException, which the catch below rewraps.
				ServiceResponse response = client.Invoke(request);
				// If the response has no Response field set, FromAny returns default(TOutput),
				// which is null for message classes, instead of throwing.
				return outputTranslator.FromAny(response.Response);
			}
			catch (RpcException exception)
			{
				// Callers see InvalidOperationException with the RpcException as its inner
				// exception. Other exceptions, such as an Any holding a different message type,
				// pass through unwrapped.
				throw new InvalidOperationException(exception.Message, exception);
			}
		}

		/// <summary>
		/// Provides an asynchronous link to a generic gRPC implementing service.
		/// </summary>
		/// <typeparam name="TInput">Input method parameter type.</typeparam>
		/// <typeparam name="TOutput">Output method return type.</typeparam>
		/// <param name="channel">The gRPC channel to the specified service.</param>
		/// <param name="serviceId">ServiceId of the target service.</param>
		/// <param name="methodId">MethodId of the target method.</param>
		/// <param name="input">The input parameters for the method call.</param>
		/// <returns>A task yielding the method return value.</returns>
		/// <exception cref="ArgumentNullException">If any required arguments are null.</exception>
		public async Task<TOutput> InvokeAsync<TInput, TOutput>(Channel channel, string serviceId, string methodId, TInput input)
			where TInput : IMessage<TInput>, new()
			where TOutput : IMessage<TOutput>, new()
		{
			if (channel == default)
				throw new ArgumentNullException(nameof(channel));
			if (string.IsNullOrWhiteSpace(serviceId))
				throw new ArgumentNullException(nameof(serviceId));
			if (input == null)
				throw new ArgumentNullException(nameof(input));

			IMessageTranslator<TInput> inputTranslator = new MessageTranslator<TInput>();
			IMessageTranslator<TOutput> outputTranslator = new MessageTranslator<TOutput>();
			try
			{
				var request = new ServiceRequest
				{
					Service = serviceId,
					Method = methodId,
					Param = inputTranslator.ToAny(input)
				};
				var client = new Protos.GenericTransport.GenericTransportClient(channel);
				// The await sits inside the try so that failures from the awaited call reach the
				// RpcException catch below.
				ServiceResponse response = await client.InvokeAsync(request);
				return outputTranslator.FromAny(response.Response);
			}
			catch (RpcException exception)
			{
				throw new InvalidOperationException(exception.Message, exception);
			}
		}

		/// <summary>
		/// Invokes the generic gRPC service output streamer.
		/// </summary>
		/// <typeparam name="TInput">Input parameter type.</typeparam>
		/// <typeparam name="TOutput">Output element type.</typeparam>
		/// <param name="channel">gRPC channel object.</param>
		/// <param name="serviceId">
		/// Name of the service <see cref="GrpcServiceAttribute" />
		/// </param>
		/// <param name="methodId">Name of the method <see cref="GrpcServiceMethodAttribute" />.</param>
		/// <param name="input">The input parameters.</param>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <returns>An enumerable of <see cref="TOutput" />.</returns>
		/// <exception cref="InvalidOperationException">
		/// Invalid operation exception with a RpcException
		/// innerException if an RPC exception is thrown by the service provider.
		/// </exception>
		public IEnumerable<TOutput> InvokeStreamed<TInput, TOutput>(
			Channel channel,
			string serviceId,
			string methodId,
			TInput input,
			CancellationToken cancellationToken)
			where TInput : Google.Protobuf.IMessage<TInput>, new()
			where TOutput : Google.Protobuf.IMessage<TOutput>, new()
			{
				if (channel == default) throw new ArgumentNullException(nameof(channel));
				if (string.IsNullOrWhiteSpace(serviceId)) throw new ArgumentNullException(nameof(serviceId));
				if (input == null) throw new ArgumentNullException(nameof(input));

				try
				{
					IMessageTranslator<TInput> inputTranslator = new MessageTranslator<TInput>();
					IMessageTranslator<TOutput> outputTranslator = new MessageTranslator<TOutput>();
					var request = new ServiceRequest
					{
						Service = serviceId,
						Method = methodId,
						Param = inputTranslator.ToAny(input)
					};
					var client = new Protos.GenericTransport.GenericTransportClient(channel);
					// GetOutputStream is an iterator, so no RPC starts until the caller first
					// calls MoveNext. This catch therefore only sees failures while the request is
					// built. Failures while streaming are rewrapped by WrapRpcExceptions. The
					// argument checks above still run eagerly because this method is not an
					// iterator.
					return WrapRpcExceptions(GetOutputStream<TOutput>(client, request, outputTranslator, cancellationToken));
				}
				catch (RpcException exception)
				{
					throw new InvalidOperationException(exception.Message, exception);
				}
			}

		/// <summary>
		/// Invokes the specified asynchronous server-streaming generic gRPC service.
		/// </summary>
		/// <typeparam name="TInput">Input parameter type.</typeparam>
		/// <typeparam name="TOutput">Output element type.</typeparam>
		/// <param name="channel">The gRPC service Channel object.</param>
		/// <param name="serviceId">The service Id <see cref="GrpcServiceAttribute" />.</param>
		/// <param name="methodId">The method Id <see cref="GrpcServiceMethodAttribute" />.</param>
		/// <param name="input">The input parameters.</param>
		/// <param name="cancellationToken">The cancellation token for TCP/IP handling.</param>
		/// <returns>An enumerable of <see cref="TOutput"/>.</returns>
		/// <exception cref="InvalidOperationException">
		/// Invalid operation exception with a RpcException
		/// innerException if an RPC exception is thrown by the service provider.
		/// </exception>
		public Task<IEnumerable<TOutput>> InvokeStreamedAsync<TInput, TOutput>(
			Channel channel,
			string serviceId,
			string methodId,
			TInput input,
			CancellationToken cancellationToken)
			where TInput : IMessage<TInput>, new()
			where TOutput : IMessage<TOutput>, new() => Task.Run(() =>
			{
				// These checks run inside Task.Run, so a bad argument faults the returned task
				// rather than throwing when the method is called.
				if (channel == default) throw new ArgumentNullException(nameof(channel));
				if (string.IsNullOrWhiteSpace(serviceId)) throw new ArgumentNullException(nameof(serviceId));
				if (input == null) throw new ArgumentNullException(nameof(input));

				try
				{
					IMessageTranslator<TInput> inputTranslator = new MessageTranslator<TInput>();
					IMessageTranslator<TOutput> outputTranslator = new MessageTranslator<TOutput>();
					var request = new ServiceRequest
					{
						Service = serviceId,
						Method = methodId,
						Param = inputTranslator.ToAny(input)
					};
					var client = new Protos.GenericTransport.GenericTransportClient(channel);
					// The task completes as soon as the lazy sequence exists, before any RPC is
					// made. The stream opens when the caller enumerates the result.
					return WrapRpcExceptions(GetOutputStream<TOutput>(client, request, outputTranslator, cancellationToken));
				}
				catch (RpcException exception)
				{
					throw new InvalidOperationException(exception.Message, exception);
				}
			});

		/// <summary>
		/// Resolves the channel via setup(connectionKey) and releases it via
		/// cleanup(connectionKey). Both run only when the result is enumerated, not when the task
		/// completes.
		/// </summary>
		public Task<IEnumerable<TOutput>> InvokeStreamedLookupAsync<TInput, TOutput>(
			string connectionKey,
			string serviceId,
			string methodId,
			TInput input,
			Func<string, Task<Channel>> setup,
			Func<string, Task> cleanup,
			CancellationToken cancellationToken)
			where TInput : IMessage<TInput>, new()
			where TOutput : IMessage<TOutput>, new() => Task.Run(() =>
			{
				if (string.IsNullOrWhiteSpace(connectionKey)) throw new ArgumentNullException(nameof(connectionKey));
				if (string.IsNullOrWhiteSpace(serviceId)) throw new ArgumentNullException(nameof(serviceId));
				if (input == null) throw new ArgumentNullException(nameof(input));
				if (setup == null) throw new ArgumentNullException(nameof(setup));
				if (cleanup == null) throw new ArgumentNullException(nameof(cleanup));

				try
				{
					IMessageTranslator<TInput> inputTranslator = new MessageTranslator<TInput>();
					IMessageTranslator<TOutput> outputTranslator = new MessageTranslator<TOutput>();
					var request = new ServiceRequest
					{
						Service = serviceId,
						Method = methodId,
						Param = inputTranslator.ToAny(input)
					};
					// setup is not invoked here; the call is deferred until the first MoveNext on
					// the returned sequence.
					return WrapRpcExceptions(GetOutputStream<TOutput>(connectionKey, request, outputTranslator, setup, cleanup, cancellationToken));
				}
				catch (RpcException exception)
				{
					throw new InvalidOperationException(exception.Message, exception);
				}
			});

		/// <summary>
		/// Reads the outputs as they are enumerated, throwing an RPC exception raised meanwhile
		/// as an <see cref="InvalidOperationException"/> with the RpcException as its inner exception.
		/// </summary>
		/// <typeparam name="TOutput">Output stream element type.</typeparam>
		/// <param name="outputs">The lazily read output stream.</param>
		private static IEnumerable<TOutput> WrapRpcExceptions<TOutput>(IEnumerable<TOutput> outputs)
		{
			using IEnumerator<TOutput> enumerator = outputs.GetEnumerator();
			// This is a manual MoveNext loop because C# forbids yield return inside a try that has
			// a catch. Only MoveNext is guarded, and that is where the RPC reads happen.
			while (true)
			{
				try
				{
					// At end of stream the using disposes the inner enumerator, which in turn
					// disposes the call.
					if (!enumerator.MoveNext()) yield break;
				}
				catch (RpcException exception)
				{
					// Streamed methods rewrap errors the same way as the unary ones, so callers
					// handle a single exception type.
					throw new InvalidOperationException(exception.Message, exception);
				}
				yield return enumerator.Current;
			}
		}

		/// <summary>
		/// Provides a wrapping <see cref="IEnumerable{T}"/> around the stream of server-streamed outputs for the specified service Method.
		/// </summary>
		/// <typeparam name="TOutput">Output stream element type.</typeparam>
		/// <param name="client">The gRPC client.</param>
		/// <param name="inputPacket">The service request packet.</param>
		/// <param name="translator">The output message translator.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		private IEnumerable<TOutput> GetOutputStream<TOutput>(
			Protos.GenericTransport.GenericTransportClient client,
			ServiceRequest inputPacket,
			IMessageTranslator<TOutput> translator,
			CancellationToken cancellationToken) where TOutput : IMessage<TOutput>, new()
		{
			// Disposing the call releases it once enumeration ends or is abandoned. If the stream
			// was not fully read, disposal requests cancellation of the call.
			using var call = client.InvokeStreamed(inputPacket);
			// IEnumerable is synchronous, so each read blocks the enumerating thread. The token
			// applies to each read, not to starting the call.
			while (call.ResponseStream.MoveNext(cancellationToken).GetAwaiter().GetResult())
			{
				// Each element's Any is unpacked separately; an element with no Response yields
				// default(TOutput).
				yield return translator.FromAny(call.ResponseStream.Current.Response);
			}
		}

		/// <summary>
		/// Provides streaming (standard) <see cref="IEnumerable{T}"/> support for executing a remote method.
		/// </summary>
		private IEnumerable<TOutput> GetOutputStream<TOutput>(
			string connectionKey,
			ServiceRequest inputPacket,
			IMessageTranslator<TOutput> translator,
			Func<string,Task<Channel>> setup,
			Func<string,Task> cleanup,
			CancellationToken cancellationToken)
			where TOutput : IMessage<TOutput>, new()
		{
			Channel channel = Task.Run(async () => await setup.Invoke(connectionKey).ConfigureAwait(false)).GetAwaiter().GetResult();
			if (channel == default) yield break;

			try
			{
				// This line is reached only with a non-null channel. A null from setup ends the
				// sequence empty before the try, so cleanup never runs for it.
				var client = new Protos.GenericTransport.GenericTransportClient(channel);

				using var call = client.InvokeStreamed(inputPacket);
				// Each enumeration of the outer sequence reaches here anew, so enumerating twice
				// sends the request twice and runs setup and cleanup twice.
				while (call.ResponseStream.MoveNext(cancellationToken).GetAwaiter().GetResult())
				{
					yield return translator.FromAny(call.ResponseStream.Current.Response);
				}
			}
			finally
			{
				// The finally runs on normal completion, on an exception, and when an
				// early-abandoned enumerator is disposed. Wait blocks until cleanup finishes. A
				// cleanup failure arrives as AggregateException and replaces any exception already
				// propagating.
				Task.Run(async () => await cleanup.Invoke(connectionKey).ConfigureAwait(false)).Wait();
			}
		}
	}
}
