using System;
using UnityEngine;
using UnityEngine.Assertions;
using Newtonsoft.Json.Linq;

#if UNITY_EDITOR
using UnityEditor;

#endif
using Newtonsoft.Json;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum GenderType
	{
		OTHER = 1,
		MALE = 2,
		FEMALE = 4
	}

}
