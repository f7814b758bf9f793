/*
 * Capitalizes an AvatarGenderType name, so XYZ becomes "Xyz"; a name of one character or less
 * yields "Other".
 */
namespace RaldaVio.SDK
{
	public static class AvatarGenderTypeHelper
	{
		public static string GetAvatarGenderAlias(this AvatarGenderType gender)
		{
			string result = gender.ToString()?.ToLower();

			if (string.IsNullOrEmpty(result) || result.Length <= 1)
			{
				return "Other";
			}

			return $"{char.ToUpper(result[0]).ToString()}{result.Substring(1)}";
		}
	}
}
