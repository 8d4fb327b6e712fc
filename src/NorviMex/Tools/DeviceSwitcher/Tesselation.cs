/*
 * Two-state tesselation toggle. On is value 0, so unset fields mean On, and KeywordTester picks a
 * shader LOD cap from it.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
	public enum Tesselation
	{
		On,

		Off
	}
}
