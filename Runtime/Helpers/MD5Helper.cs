/*
 * Returns the MD5 of a file's contents as 32 lowercase hex characters, or an empty string for an
 * empty path or a missing file.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace RaldaVio.SDK.Helpers
{
	public class MD5Helper
	{
		public static string GetFileHash(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return string.Empty;
			}
			
			if (File.Exists(fileName) == false)
			{
				return string.Empty;
			}
			
			using (var md5 = MD5.Create())
			{
				using (var stream = File.OpenRead(fileName))
				{
					var hash = md5.ComputeHash(stream);
		            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
				}
			}
		}
	}
}
