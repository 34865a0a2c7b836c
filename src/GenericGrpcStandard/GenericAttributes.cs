using System;

namespace GenericGrpcStandard.Attributes
{
	/// <summary>
	/// DependencyInjectionAssistant allows a service that is registered with an
	/// IDependencyInjectionFacility to be pre-instantiated with an auto-wired instance.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class DependencyInjectionAssistantAttribute : Attribute
	{
		/// <summary>The interface type for the source or reference of the class.</summary>
		public Type interfaceType { get; }

		/// <summary>Indicates if the singleton instance of the service will be created.</summary>
		public bool IsSingleton { get; set; }

		/// <summary>
		/// Creates an instance of the Attribute.
		/// </summary>
		/// <param name="type">The interface type.</param>
		public DependencyInjectionAssistantAttribute(Type type)
		{
			interfaceType = type;
			IsSingleton = false;
		}
	}

	/// <summary>
	/// Marks a class exposed through the generic transport. Name is the serviceId that clients
	/// pass.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class GrpcServiceAttribute : Attribute
	{
		/// <summary>
		/// Contains name of the gRPC service.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Provides instantiation mode of an IDependencyInjectionService if the class is registered to one.
		/// </summary>
		public bool IsSingleton { get; set; }

		/// <summary>
		/// GrpcServiceAttribute constructor.
		/// </summary>
		/// <param name="name">Name of the service. This value will be exposed through generic gRPC service.</param>
		public GrpcServiceAttribute(string name)
		{
			Name = name;
			// Defaults to false; set it with a named argument, as in [GrpcService("name",
			// IsSingleton = true)].
			IsSingleton = false;
		}
	}

	/// <summary>
	/// Marks one method per attribute. Name is the methodId that clients pass.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class GrpcServiceMethodAttribute : Attribute
	{
		/// <summary>
		/// Contains name of the gRPC service method.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Determines if the method should be streamed as a sequence of outputs.
		/// </summary>
		public bool Streamed { get; set; }

		/// <summary>
		/// Description of the method.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// GrpcServiceMethodAttribute constructor.
		/// </summary>
		/// <param name="name">
		/// Name of the method. This value will be exposed in the service method decoration definition.
		/// </param>
		public GrpcServiceMethodAttribute(string name)
		{
			Name = name;
			// Methods are unary unless Streamed is set.
			Streamed = false;
			// Description starts empty rather than null, so readers need no null check unless it
			// is explicitly set to null.
			Description = string.Empty;
		}
	}
}
