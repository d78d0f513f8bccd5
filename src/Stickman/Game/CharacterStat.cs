/*
 * Holds the per-character numbers that CharacterLogic reads for HP, armor, damage, attack
 * interval, evolution level and death.
 */
using System;
using AFramework;

namespace Stickman.Game
{
	[Serializable]
	public class CharacterStat
	{
		public BigInteger Hp;
		public int Level;
		public int Armor;
		public BigInteger Damage;

		public float AttackSpeed;

		public bool Died;

		public int EvolutionLevel;

		public CharacterStat()
		{
			Hp = new BigInteger();
			Level = 0;
			Armor = 0;
			Died = false;
		}
	}
}
