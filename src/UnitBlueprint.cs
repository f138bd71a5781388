/*
 * A plain record of one squad type's stats, filled by UnitBlueprintListing. Fields default to zero
 * or false, so a blueprint left unfilled is unavailable and has neither movement nor combat.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
	public class UnitBlueprint
	{
		public string Name;
		public int MaxLife;
		public int CostPrice;
		public int BuildTime;
		public int FlagType;
		public float VisibilityRange;
		public SquadGenres SquadGenre;
		
		public bool Available = false;
		public bool HasMovement = false;
		public float MaxSpeed;
		public float Accel;
		public float Deccel;
		
		public bool HasCombat = false;
		public float Range;
		public int ReloadTime;
		public int RefireTime;
		public int NumberOfShots;
	}
}
