/*
 * Formats an AvatarAttributeType name as a title of its first two underscore-separated words, so
 * ABC_DEF becomes "Abc Def" and any third word is dropped; a name without an underscore comes back
 * as declared.
 */
namespace RaldaVio.SDK
{
	public static class AvatarAttributeHelper
	{
		public static string ConvertToString(this AvatarAttributeType value)
		{
			string[] parts = value.ToString().ToLower().Split('_');
			if (parts.Length < 2)
			{
				return value.ToString();
			}

			string first = char.ToUpper(parts[0][0]) + parts[0].Substring(1);
			string second = char.ToUpper(parts[1][0]) + parts[1].Substring(1);
			return $"{first} {second}";
		}
	}
}
