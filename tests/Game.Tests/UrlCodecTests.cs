using System;
using java.net;
using Xunit;

namespace Game.Tests
{
	public class UrlCodecTests
	{
		private const string Text = "Ab c*-._é日😀";
		// Space becomes '+', "*-._" pass, every other character (letters too, and one outside the basic plane) is %XX per UTF-8 byte.
		private const string Encoded = "%41%62+%63*-._%C3%A9%E6%97%A5%F0%9F%98%80";

		[Fact]
		public void EncodeFollowsTheFileComments()
		{
			Assert.Equal(Encoded, URLEncoder.Encode(Text));
		}

		[Fact]
		public void DecodeGivesTheTextBack()
		{
			Assert.Equal(Text, URLDecoder.Decode(Encoded));
			Assert.Equal(Text, URLDecoder.Decode(URLEncoder.Encode(Text)));
		}
	}
}
