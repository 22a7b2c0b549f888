/*
 * An asset listing rage levels, each with rise and fall rates, a points cap, an effect duration,
 * and modifiers for hero speed, fire rate and reload.
 */
using System;
using UnityEngine;

namespace RenleTra
{
	public class RageLevels : ScriptableObject
	{
		[Serializable]
		public class RageLevel
		{
			public float fallRate = 0;

			public float riseRate = 10f;
			public float maxPoints = 100;
			public float effectDuration = 4;

			public float modHeroSpeed = 1.3f;

			public float modHeroWeaponFireRate = 1.2f;

			public float modWeaponReload = 1.2f;

		}

		public RageLevel[] levels;
	}

}
