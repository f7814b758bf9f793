/*
 * Derives display text, name lists and value types from rule enums. Each method takes the boxed
 * Enum, so one method serves every rule enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Validation.Rules;

namespace RaldaVio.SDK.Helpers
{
	public static class ValidationRulesTypeHelper
	{
		public static string ToAlias(this Enum ruleType)
		{
			string selectedRuleType = ruleType.ToString();
			// PARTICLE_TRAILS_ENABLED becomes "Particle trails enabled"; only the first letter
			// stays upper case.
			return char.ToUpper(selectedRuleType[0]) + selectedRuleType.ToLower().Replace("_", " ").Remove(0, 1);
		}
		
		public static string ToAliasCountInfo(this Enum ruleType)
		{
			string selectedRuleType = ruleType.ToString();
			string [] arr = selectedRuleType.ToLower().Replace("_", " ").Split(' ');
			string result = string.Empty;
			foreach (string item in arr)
			{
				// Words are joined without spaces, giving "ParticleTrailsEnabled Count Info".
				result += (char.ToUpper(item[0]) + item.Remove(0, 1));
			}
			result += " Count Info";
			return result;
		}
		
		public static List<string> ToListString(this Enum ruleType)
		{
			// Only the value's type is used. The last name in Enum.GetNames order, which follows
			// the underlying values, is removed.
			List<string> result = Enum.GetNames(ruleType.GetType()).ToList();
			result.RemoveRange(result.Count - 1, 1);
			return result;
		}
		
		public static Type GetRuleValueType(this Enum ruleType)
		{
			// Avatar rules are bool for the two particle switches, float for height and int
			// otherwise. Building item rules are strings, which matches the string Price in
			// ItemPriceConfig.
			if (ruleType.GetType() == typeof(AvatarValidationRulesType))
			{ 
				switch ((AvatarValidationRulesType)ruleType)
				{
					case AvatarValidationRulesType.PARTICLE_TRAILS_ENABLED:
					case AvatarValidationRulesType.PARTICLE_COLLISION_ENABLED:
					return typeof(bool);
					case AvatarValidationRulesType.AVATAR_HEIGHT:
					return typeof(float);
				}
				return typeof(int);
			}
			if (ruleType.GetType() == typeof(BuildingItemValidationRulesType))
			{
				return typeof(string);
			}
			if (ruleType.GetType() == typeof(DorranixWorldValidationRulesType))
			{
				return typeof(int);
			}
			return typeof(int);
		}
	}
}
