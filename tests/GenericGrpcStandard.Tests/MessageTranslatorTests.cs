/*
 * Round-trips a StringValue through Any with MessageTranslator, checking the packed type and
 * value, and that a null Any translates to null.
 */
using Google.Protobuf.WellKnownTypes;
using GenericGrpcStandard.Translation;
using Xunit;

namespace GenericGrpcStandard.Tests
{
	public class MessageTranslatorTests
	{
		[Fact]
		public void PacksIntoAnyAndUnpacksAgain()
		{
			var translator = new MessageTranslator<StringValue>();

			Any any = translator.ToAny(new StringValue { Value = "hello" });

			Assert.True(any.Is(StringValue.Descriptor));
			Assert.Equal("hello", translator.FromAny(any).Value);
			Assert.Null(translator.FromAny(null));
		}
	}
}
