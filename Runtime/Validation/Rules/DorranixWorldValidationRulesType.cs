/*
 * World rule kinds; SIZE is 1, and the MAX entry follows as 2.
 */
using System;

namespace RaldaVio.SDK.Validation.Rules
{
	[Serializable]
	public enum DorranixWorldValidationRulesType
	{
		SIZE = 1,
		MAX
	}
}
