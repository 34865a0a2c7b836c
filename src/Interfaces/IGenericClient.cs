using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
namespace GenericGrpcStandard.Interfaces
{
	/// <summary>
	/// Contract as kept by GenericClient: every method rejects a null channel, a blank serviceId
	/// and a null input. The lookup variant also rejects a blank connectionKey and a null setup or
	/// cleanup. methodId is not checked. RPC failures reach callers as InvalidOperationException
	/// with the RpcException as inner exception. The streamed methods return lazy sequences: no
	/// request is sent until the first MoveNext, and the async variants' tasks complete before any
	/// data arrives. Each enumeration of a returned sequence starts a new call, so enumerating
	/// twice sends the request twice. For the lookup variant, that also runs setup and cleanup
	/// twice. A response without a payload yields default(TOutput), which is null for message
	/// classes. Errors raised by the caller's own loop body are never wrapped.
	/// </summary>
	public interface IGenericClient
	{
		/// <summary>
		/// Invokes the generic gRPC service synchronously.
		/// </summary>
		/// <typeparam name="TInput">Input parameter type.</typeparam>
		/// <typeparam name="TOutput">Output type.</typeparam>
		/// <param name="channel">gRPC channel object.</param>
		/// <param name="serviceId">Name of the service.</param>
		/// <param name="methodId">Name of the method.</param>
		/// <param name="input">The input parameters.</param>
		/// <returns>The method return value.</returns>
		TOutput Invoke<TInput, TOutput>(
			Channel channel,
			string serviceId,
			string methodId,
			TInput input)
			where TInput : Google.Protobuf.IMessage<TInput>, new()
			where TOutput : Google.Protobuf.IMessage<TOutput>, new();

		/// <summary>
		/// Invokes the generic gRPC service asynchronously.
		/// </summary>
		/// <typeparam name="TInput">Input parameter type.</typeparam>
		/// <typeparam name="TOutput">Output type.</typeparam>
		/// <param name="channel">gRPC channel object.</param>
		/// <param name="serviceId">Name of the service.</param>
		/// <param name="methodId">Name of the method.</param>
		/// <param name="input">The input parameters.</param>
		/// <returns>A task yielding the method return value.</returns>
		Task<TOutput> InvokeAsync<TInput, TOutput>(
			Channel channel,
			string serviceId,
			string methodId,
			TInput input)
			where TInput : Google.Protobuf.IMessage<TInput>, new()
			where TOutput : Google.Protobuf.IMessage<TOutput>, new();

		/// <summary>
		/// Gets the enumerable for the InvokeStreamed method during a streaming operation.
		/// </summary>
		/// <typeparam name="TInput">Input parameter type.</typeparam>
		/// <typeparam name="TOutput">Output element type.</typeparam>
		/// <param name="channel">gRPC channel object.</param>
		/// <param name="serviceId">Name of the service.</param>
		/// <param name="methodId">Name of the method.</param>
		/// <param name="input">The input parameters.</param>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <returns>An enumerable of <see cref="TOutput" />.</returns>
		/// <exception cref="InvalidOperationException">
		/// Invalid operation exception with a RpcException
		/// inner exception if an RPC exception is thrown by the service provider.
		/// </exception>
		IEnumerable<TOutput> InvokeStreamed<TInput, TOutput>(
			Channel channel,
			string serviceId,
			string methodId,
			TInput input,
			CancellationToken cancellationToken)
			where TInput : Google.Protobuf.IMessage<TInput>, new()
			where TOutput : Google.Protobuf.IMessage<TOutput>, new();

		/// <summary>
		/// Invokes the generic gRPC service output streamer.
		/// </summary>
		/// <typeparam name="TInput">Input parameter type.</typeparam>
		/// <typeparam name="TOutput">Output element type.</typeparam>
		/// <param name="channel">gRPC channel object.</param>
		/// <param name="serviceId">Name of the service.</param>
		/// <param name="methodId">Name of the method.</param>
		/// <param name="input">The input parameters.</param>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <returns>An enumerable of <see cref="TOutput"/>.</returns>
		/// <exception cref="InvalidOperationException">
		///     Invalid operation exception with a RpcException
		///     inner exception if an RPC exception is thrown by the service provider.
		/// </exception>
		Task<IEnumerable<TOutput>> InvokeStreamedAsync<TInput, TOutput>(
			Channel channel,
			string serviceId,
			string methodId,
			TInput input,
			CancellationToken cancellationToken)
			where TInput : Google.Protobuf.IMessage<TInput>, new()
			where TOutput : Google.Protobuf.IMessage<TOutput>, new();

		/// <summary>
		/// Invokes the generic gRPC service output streamer by providing asynchronous setup and cleanup functions.
		/// </summary>
		/// <typeparam name="TInput">Input parameter type.</typeparam>
		/// <typeparam name="TOutput">Output element type.</typeparam>
		/// <param name="connectionKey">The connection key passed to the setup and cleanup functions.</param>
		/// <param name="serviceId">Name of the service.</param>
		/// <param name="methodId">Name of the method.</param>
		/// <param name="input">The input parameters.</param>
		/// <param name="setup">An asynchronous func which connects a channel based on the connection key.</param>
		/// <param name="cleanup">An asynchronous Func used for cleaning up any left-over issues post-execution.</param>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <exception cref="InvalidOperationException">
		/// Invalid operation exception with a RpcException
		/// inner exception if an RPC exception is thrown by the service provider.
		/// </exception>
		Task<IEnumerable<TOutput>> InvokeStreamedLookupAsync<TInput, TOutput>(
			string connectionKey,
			string serviceId,
			string methodId,
			TInput input,
			Func<string, Task<Channel>> setup,
			Func<string, Task> cleanup,
			CancellationToken cancellationToken)
			where TInput : Google.Protobuf.IMessage<TInput>, new()
			where TOutput : Google.Protobuf.IMessage<TOutput>, new();
    }
}
