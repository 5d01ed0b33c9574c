/*
 * Joins reading strings with a separator in a pooled char buffer that grows as needed, then copies
 * the result out and returns the buffer to the pool.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using Microsoft.Extensions.Primitives;

namespace Cydevex.Extensions.MorphologicalAnalysis
{
	public static class Utility
	{
		public static string JoinYomigana(StringSegment original, IEnumerable<string> yomiganas, string separator)
		{
			// The original is used only to size the first rental, at twice its length.
			var length = original.Length * 2;
			var pool = ArrayPool<char>.Shared;
			var charSpan = pool.Rent(length);
			var span = charSpan.AsSpan();
			var separatorSpan = separator.AsSpan();
			var index = 0;
			var insertSeparator = false;
			var lastIsEOL = false;
			foreach (var yomigana in yomiganas)
			{
				// When the previous piece ended in '\r' and this one starts with '\n', no
				// separator is inserted, so a split CRLF stays adjacent.
				if (lastIsEOL && yomigana.StartsWith('\n')) insertSeparator = false;
				var newSize = index + (insertSeparator ? separatorSpan.Length : 0) + yomigana.Length;
				while (newSize > span.Length)
				{
					// Doubles the size, or jumps straight to the needed size: for example, 10
					// grows to 25 when 25 is needed.
					length = Math.Max(length * 2, newSize);
					var newCharSpan = pool.Rent(length);
					var newSpan = newCharSpan.AsSpan();
					span.CopyTo(newSpan);
					pool.Return(charSpan);
					charSpan = newCharSpan;
					span = newSpan;
				}
				if (insertSeparator)
				{
					separatorSpan.CopyTo(span[index..]);
					index += separatorSpan.Length;
				}
				yomigana.AsSpan().CopyTo(span[index..]);
				index += yomigana.Length;

				lastIsEOL = yomigana.EndsWith('\r');
				insertSeparator = true;
			}
			var result = span[..index].ToString();
			pool.Return(charSpan);
			return result;
		}
	}
}
