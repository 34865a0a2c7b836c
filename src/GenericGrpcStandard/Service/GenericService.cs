using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GenericGrpcStandard.Attributes;
using Protos;

namespace GenericGrpcStandard.Service
{
	/// <summary>
	/// Implements the GenericTransport gRPC interface by calling the methods of
	/// classes marked with <see cref="GrpcServiceAttribute" />.
	/// </summary>
	public class GenericService : Protos.GenericTransport.GenericTransportBase
	{
		/// <summary>The service objects, keyed by their <see cref="GrpcServiceAttribute" /> name.</summary>
		private readonly Dictionary<string, object> services;

		/// <summary>
		/// Creates the generic service over the given service objects.
		/// </summary>
		/// <param name="services">Instances of classes marked with <see cref="GrpcServiceAttribute" />.</param>
		public GenericService(params object[] services)
		{
			// Two service objects with the same attribute name make ToDictionary throw. A class
			// without GrpcServiceAttribute fails here because its attribute is null.
			this.services = services.ToDictionary(service => service.GetType().GetCustomAttribute<GrpcServiceAttribute>().Name);
		}

		/// <summary>
		/// Calls the requested method and answers with the message that it returns.
		/// </summary>
		/// <param name="request">The service request packet.</param>
		/// <param name="context">The server call context.</param>
		/// <returns>A task yielding the method's output packed as Any.</returns>
		public override Task<ServiceResponse> Invoke(ServiceRequest request, ServerCallContext context)
		{
			// A non-streamed method must return an IMessage. Any.Pack records its type so the
			// client can unpack it.
			var output = (IMessage)Call(request, false);
			return Task.FromResult(new ServiceResponse { Response = Any.Pack(output) });
		}

		/// <summary>
		/// Calls the requested streamed method and writes each message that it returns as its own response.
		/// </summary>
		/// <param name="request">The service request packet.</param>
		/// <param name="responseStream">The response stream.</param>
		/// <param name="context">The server call context.</param>
		public override async Task InvokeStreamed(ServiceRequest request, IServerStreamWriter<ServiceResponse> responseStream, ServerCallContext context)
		{
			// A streamed method must return an IEnumerable of messages. Each one is written as it
			// is produced, so lazy sequences run step by step during the call.
			foreach (IMessage output in (IEnumerable)Call(request, true))
				await responseStream.WriteAsync(new ServiceResponse { Response = Any.Pack(output) });
		}

		/// <summary>
		/// Finds the requested method, parses its input from the request's Param and calls it.
		/// </summary>
		/// <param name="request">The service request packet.</param>
		/// <param name="streamed">Whether the method must be a streamed one.</param>
		/// <returns>The method return value.</returns>
		/// <exception cref="RpcException">NotFound if the service or the method is unknown.</exception>
		private object Call(ServiceRequest request, bool streamed)
		{
			if (!services.TryGetValue(request.Service, out object service))
				throw new RpcException(new Status(StatusCode.NotFound, $"Unknown service '{request.Service}'"));
			// Both the name and the Streamed flag must match. A streamed method called through
			// Invoke, or the reverse, is therefore NotFound. If several methods match, the first
			// found is taken.
			MethodInfo method = service.GetType().GetMethods().FirstOrDefault(m =>
				m.GetCustomAttribute<GrpcServiceMethodAttribute>() is GrpcServiceMethodAttribute attribute
				&& attribute.Name == request.Method && attribute.Streamed == streamed);
			if (method == null)
				throw new RpcException(new Status(StatusCode.NotFound, $"Unknown method '{request.Method}' of service '{request.Service}'"));

			// The first parameter type must be a message with a public parameterless constructor.
			// Empty Param bytes give a default instance.
			var input = (IMessage)Activator.CreateInstance(method.GetParameters()[0].ParameterType);
			input.MergeFrom(request.Param.Value);
			// Anything the method throws arrives wrapped in a TargetInvocationException.
			return method.Invoke(service, new object[] { input });
		}
	}
}
