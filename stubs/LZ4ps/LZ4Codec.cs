// Stand-in for LZ4ps.LZ4Codec: real LZ4 block compression, handed on to K4os.Compression.LZ4.
using System;

namespace LZ4ps
{
	public static class LZ4Codec
	{
		// Returns the compressed length, or 0 when the output buffer is too small.
		public static int Encode32(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength)
		{
			int length = K4os.Compression.LZ4.LZ4Codec.Encode(input, inputOffset, inputLength, output, outputOffset, outputLength);
			return length < 0 ? 0 : length;
		}

		public static byte[] Decode32(byte[] input, int inputOffset, int inputLength, int outputLength)
		{
			return Decode(input, inputOffset, inputLength, outputLength);
		}

		public static byte[] Decode64(byte[] input, int inputOffset, int inputLength, int outputLength)
		{
			return Decode(input, inputOffset, inputLength, outputLength);
		}

		static byte[] Decode(byte[] input, int inputOffset, int inputLength, int outputLength)
		{
			byte[] output = new byte[outputLength];
			int length = K4os.Compression.LZ4.LZ4Codec.Decode(input, inputOffset, inputLength, output, 0, outputLength);
			if (length != outputLength)
			{
				throw new ArgumentException("LZ4 block is corrupted, or invalid length has been given.");
			}
			return output;
		}
	}
}
