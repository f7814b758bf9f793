/*
 * Axis choices numbered from X = 1, so InverseZ ends at 6.
 */
using System;

namespace RaldaVio.SDK.BundleObject
{
	[Serializable]
	public enum AxisType
	{
		X = 1,
		Y,
		Z,
		InverseX,
		InverseY,
		InverseZ
	}
}
