/*
 * Serializable pairing of an anarchy level with its spawn entries.
 */
using UnityEngine;

namespace RenleTra
{
	[System.Serializable]
	public class PatrolEnemyInfo
	{
		public int anarchyLevel;
		public EnemySpawnInfo[] spawnInfo;
	}

}
