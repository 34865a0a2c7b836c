/*
 * Defines the GenericTransport gRPC contract, where both calls carry a ServiceRequest and return
 * ServiceResponse messages: Invoke is a unary call and InvokeStreamed a server-streaming call.
 * Static marshallers and method descriptors are shared by the server and client sides. On the
 * server, an implementation derives from GenericTransportBase and is registered through either
 * BindService overload. On the client, GenericTransportClient turns each call into a CallInvoker
 * request, with overloads that only build CallOptions before forwarding.
 */
#pragma warning disable 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Protos {
  public static class GenericTransport
  {
    /// <summary>
    /// The service name and each method name form the call path, for example
    /// /GenericTransport/Invoke, so server and client must use the same names.
    /// </summary>
    static readonly string __ServiceName = "GenericTransport";

    /// <summary>
    /// Serializes a message to its protobuf byte array for the wire and parses incoming bytes with
    /// the message parser; the response marshaller works the same way.
    /// </summary>
    static readonly grpc::Marshaller<global::Protos.ServiceRequest> __Marshaller_ServiceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Protos.ServiceRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Protos.ServiceResponse> __Marshaller_ServiceResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Protos.ServiceResponse.Parser.ParseFrom);

    /// <summary>
    /// Unary method with one request and one response, used by both the blocking and the async
    /// client calls and bound to the server's Invoke handler.
    /// </summary>
    static readonly grpc::Method<global::Protos.ServiceRequest, global::Protos.ServiceResponse> __Method_Invoke = new grpc::Method<global::Protos.ServiceRequest, global::Protos.ServiceResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Invoke",
        __Marshaller_ServiceRequest,
        __Marshaller_ServiceResponse);

    /// <summary>
    /// Server-streaming method with one request followed by a stream of responses, which the client
    /// reads with ResponseStream.MoveNext until it returns false.
    /// </summary>
    static readonly grpc::Method<global::Protos.ServiceRequest, global::Protos.ServiceResponse> __Method_InvokeStreamed = new grpc::Method<global::Protos.ServiceRequest, global::Protos.ServiceResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "InvokeStreamed",
        __Marshaller_ServiceRequest,
        __Marshaller_ServiceResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 0 selects the first service declared in the reflection descriptor.
      get { return global::Protos.GenericTransportReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of GenericTransport</summary>
    [grpc::BindServiceMethod(typeof(GenericTransport), "BindService")]
    public abstract class GenericTransportBase
    {
      /// <summary>
      /// Unless a subclass overrides it, the call fails with StatusCode.Unimplemented, and the
      /// client receives that status as an RpcException.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Protos.ServiceResponse> Invoke(global::Protos.ServiceRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// A streaming handler writes each response to responseStream, and the stream ends when the
      /// returned task completes.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task InvokeStreamed(global::Protos.ServiceRequest request, grpc::IServerStreamWriter<global::Protos.ServiceResponse> responseStream, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for GenericTransport</summary>
    public class GenericTransportClient : grpc::ClientBase<GenericTransportClient>
    {
      /// <summary>Creates a new client for GenericTransport</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public GenericTransportClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for GenericTransport that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public GenericTransportClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected GenericTransportClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected GenericTransportClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Packs headers, deadline and token into CallOptions and forwards; a null deadline means the
      /// call has no deadline.
      /// </summary>
      public virtual global::Protos.ServiceResponse Invoke(global::Protos.ServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Invoke(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Protos.ServiceResponse Invoke(global::Protos.ServiceRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives; a status other than OK surfaces as
        // an RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_Invoke, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Protos.ServiceResponse> InvokeAsync(global::Protos.ServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InvokeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Protos.ServiceResponse> InvokeAsync(global::Protos.ServiceRequest request, grpc::CallOptions options)
      {
        // Returns at once; awaiting the AsyncUnaryCall yields the response or throws an
        // RpcException.
        return CallInvoker.AsyncUnaryCall(__Method_Invoke, null, options, request);
      }
      public virtual grpc::AsyncServerStreamingCall<global::Protos.ServiceResponse> InvokeStreamed(global::Protos.ServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InvokeStreamed(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncServerStreamingCall<global::Protos.ServiceResponse> InvokeStreamed(global::Protos.ServiceRequest request, grpc::CallOptions options)
      {
        // Disposing the returned call before the stream has ended cancels it, so callers wrap it
        // in using while they read.
        return CallInvoker.AsyncServerStreamingCall(__Method_InvokeStreamed, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override GenericTransportClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a reconfigured client, such as through WithHost.
        return new GenericTransportClient(configuration);
      }
    }

    /// <summary>Creates a service definition that can be registered with a server.</summary>
    /// <param name="serviceImpl">The server-side implementation of the service.</param>
    public static grpc::ServerServiceDefinition BindService(GenericTransportBase serviceImpl)
    {
      // Builds a standalone definition that maps each method descriptor to the implementation's
      // handler, for registering with a Grpc.Core Server.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_Invoke, new grpc::UnaryServerMethod<global::Protos.ServiceRequest, global::Protos.ServiceResponse>(serviceImpl.Invoke))
          .AddMethod(__Method_InvokeStreamed, new grpc::ServerStreamingServerMethod<global::Protos.ServiceRequest, global::Protos.ServiceResponse>(serviceImpl.InvokeStreamed)).Build();
    }

    /// <summary>Registers the service methods with the given service binder.</summary>
    /// <param name="serviceBinder">The binder to register the methods with.</param>
    /// <param name="serviceImpl">The server-side implementation of the service.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, GenericTransportBase serviceImpl)
    {
      // With a null implementation the methods are still added, each with a null handler, so the
      // binder receives every method descriptor even without an instance.
      serviceBinder.AddMethod(__Method_Invoke, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Protos.ServiceRequest, global::Protos.ServiceResponse>(serviceImpl.Invoke));
      serviceBinder.AddMethod(__Method_InvokeStreamed, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::Protos.ServiceRequest, global::Protos.ServiceResponse>(serviceImpl.InvokeStreamed));
    }

  }
}
#endregion
