/*
 * Message severities as flags, ERROR 2, EXCEPTION 4, INFO 8; CheckRules stores them as ints.
 */
using System;

namespace RaldaVio.SDK.Validation.Message
{
	[Serializable][Flags]
	public enum ValidationMessageType
	{
		ERROR = 1 << 1,
		EXCEPTION = 1 << 2,
		INFO = 1 << 3,
	}
}
