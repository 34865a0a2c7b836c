/*
 * Wraps protobuf messages of one type in Any for the generic request and response fields, and
 * unwraps them again.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using GenericGrpcStandard.Interfaces;

namespace GenericGrpcStandard.Translation
{
    public class MessageTranslator<TProto> : IMessageTranslator<TProto>
        where TProto: IMessage<TProto>, new()
    {
        public Any ToAny(TProto param)
        {
            return Any.Pack(param);
        }

        public TProto FromAny(Any any)
        {
            // A missing Any yields default(TProto) instead of throwing.
            if (any != default)
                return any.Unpack<TProto>();
            return default(TProto);
        }
    }
}
