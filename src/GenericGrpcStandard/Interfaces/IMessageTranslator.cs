using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;

namespace GenericGrpcStandard.Interfaces
{
	/// <summary>
	/// Message translator.
	/// </summary>
	/// <typeparam name="TProto">The protobuf message type.</typeparam>
	public interface IMessageTranslator<TProto>
		where TProto : IMessage<TProto>, new()
	{
		Any ToAny(TProto param);
		TProto FromAny(Any any);
	}
}
