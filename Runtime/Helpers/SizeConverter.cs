/*
 * Expresses a byte count as a value plus a SizeSuffixType whose ordinal counts the divisions by
 * 1024. FormatSize goes from bytes to that form, the float constructors go back by multiplying,
 * and the operators compare raw byte counts through Length.
 */
using System;
using System.IO;

namespace RaldaVio.SDK.Helpers
{
	public static class SizeConverter
	{
		public static SizeConverterValue FormatSize(long bytes)
		{
			int counter = 0;
			double number = bytes;
			// Math.Round rounds half to even. So 512 bytes stays at step 0, 600 bytes moves to
			// step 1 as about 0.59, and 1536 bytes stops at 1.5 after one step.
			while (Math.Round(number / 1024) >= 1)
			{
				number /= 1024;
				counter++;
			}
			return new SizeConverterValue(number, bytes, (SizeSuffixType)counter);
		}
		
		public static SizeConverterValue GetSize(this FileInfo fi)
		{
			return FormatSize(fi.Length);
		}
	}

	public class SizeConverterValue
	{
		public double Value;
		public long Length;
		public SizeSuffixType Suffix;

		public SizeConverterValue()
		{
		}
		
		/// <summary>
		/// Reads the value as MB and multiplies it by 1024 once per ordinal step of that suffix;
		/// the cast drops any fraction of a byte.
		/// </summary>
		public SizeConverterValue(float value)
		{
			Value = value;
			Suffix = SizeSuffixType.MB;
			double length = value;
			for (int i = 0; i < ((int)Suffix); i++)
			{
				length *= 1024;
			}
			Length = (long)length;
		}
		
		public SizeConverterValue(float value, SizeSuffixType sizeSuffixType)
		{
			Value = value;
			Suffix = sizeSuffixType;
			double length = value;
			for (int i = 0; i < ((int)Suffix); i++)
			{
				length *= 1024;
			}
			Length = (long)length;
		}
		
		public SizeConverterValue(double value, long length, SizeSuffixType sizeSuffixType)
		{
			Value = value;
			Length = length;
			Suffix = sizeSuffixType;
		}

		public override string ToString()
		{
			return string.Format("{0:n1} {1}", this.Value, this.Suffix.ToString());
		}
		
		public static implicit operator long (SizeConverterValue size) => size.Length;
		
		/// <summary>
		/// When the left side is null, every comparison returns false, so a null size is neither
		/// larger nor smaller than any length.
		/// </summary>
		public static bool operator >(SizeConverterValue a, long b)
		{
			if (a == null)
			{
				return false;
			}
			return a.Length > b;
		}
		
		public static bool operator >=(SizeConverterValue a,long b)
		{
			if (a == null)
			{
				return false;
			}
			return a.Length >= b;
		}
		
		public static bool operator <(SizeConverterValue a,long b)
		{
			if (a == null)
			{
				return false;
			}
			return a.Length < b;
		}
		
		public static bool operator <=(SizeConverterValue a,long b)
		{
			if (a == null)
			{
				return false;
			}
			
			return a.Length <= b;
		}
		
	}
}
