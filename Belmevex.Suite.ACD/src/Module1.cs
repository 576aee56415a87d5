using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Declares the state types of an LZMA-style range decoder and a kernel32 VirtualProtect import.
/// The types cover the range and code registers, adaptive bit probabilities, bit-tree, literal and
/// length decoders, and the sliding output window. They hold fields only: RangeDecoder, OutWindow
/// and Decoder are classes shared by reference, while BitDecoder, BitTreeDecoder and State are
/// structs held by value inside fields and arrays.
/// </summary>
internal class Module1
{
	internal static byte[] data;

	/// <summary>
	/// Sets new page protection on size bytes starting at address. It writes the previous
	/// protection flags back through oldProtect and returns false when the call fails.
	/// </summary>
	[DllImport("kernel32.dll")]
	internal static extern bool VirtualProtect(IntPtr address, uint size, uint newProtect, ref uint oldProtect);

	/// <summary>
	/// Range and Code are the two 32-bit registers of the range coder, and Stream supplies the
	/// compressed input bytes.
	/// </summary>
	internal class RangeDecoder
	{
		internal uint Range;
		internal uint Code;
		internal Stream Stream;
	}

	/// <summary>
	/// As a struct, a copy of this decoder shares the Models array, so probability updates through
	/// either copy change the same data.
	/// </summary>
	internal struct BitTreeDecoder
	{
		internal readonly Module1.BitDecoder[] Models;
		internal readonly int NumBitLevels;
	}

	/// <summary>
	/// Holds WindowSize bytes of recent output in Buffer. Position is where the next byte is
	/// written, and StreamPosition marks how much of Buffer has reached Stream.
	/// </summary>
	internal class OutWindow
	{
		internal byte[] Buffer;
		internal uint Position;
		internal Stream Stream;
		internal uint StreamPosition;
		internal uint WindowSize;
	}

	internal class Decoder
	{
		internal readonly Module1.BitDecoder[] IsMatchDecoders;
		internal readonly Module1.BitDecoder[] IsRepDecoders;
		internal readonly Module1.BitDecoder[] IsRepG0Decoders;
		internal readonly Module1.BitDecoder[] IsRepG1Decoders;
		internal readonly Module1.BitDecoder[] IsRepG2Decoders;
		internal readonly Module1.BitDecoder[] IsRep0LongDecoders;
		internal readonly Module1.Decoder.LenDecoder LengthDecoder;
		internal readonly Module1.Decoder.LiteralDecoder LiteralCoder;
		internal readonly Module1.OutWindow Window;
		internal readonly Module1.BitDecoder[] PositionDecoders;
		internal readonly Module1.BitTreeDecoder[] PositionSlotDecoders;
		internal readonly Module1.RangeDecoder Ranges;
		internal readonly Module1.Decoder.LenDecoder RepeatLengthDecoder;
		internal bool Solid;
		internal uint DictionarySize;
		internal uint DictionarySizeCheck;
		internal Module1.BitTreeDecoder PositionAlignDecoder;
		internal uint PositionStateMask;

		internal class LenDecoder
		{
			internal readonly Module1.BitTreeDecoder[] LowCoders;
			internal readonly Module1.BitTreeDecoder[] MidCoders;
			internal Module1.BitDecoder Choice;
			internal Module1.BitDecoder Choice2;
			internal Module1.BitTreeDecoder HighCoder;
			internal uint NumPositionStates;
		}

		internal class LiteralDecoder
		{
			internal Module1.Decoder.LiteralDecoder.Decoder2[] Coders;
			internal int NumPreviousBits;
			internal int NumPositionBits;
			internal uint PositionMask;

			internal struct Decoder2
			{
				internal Module1.BitDecoder[] Decoders;
			}
		}
	}

	internal struct State
	{
		internal uint Index;
	}

	/// <summary>
	/// This is a struct, so an update must go through the array element itself; changing a local
	/// copy leaves the stored probability unchanged.
	/// </summary>
	internal struct BitDecoder
	{
		internal uint Probability;
	}
}
