/*
 * Holds one UnitBlueprint for each SquadTypes value in a singleton, indexed by the enum's integer
 * value. Init must run once before any lookup: it appends a blank blueprint for every type, then
 * fills in and marks available the seven types it sets up. GetBlueprint is the read path, and it
 * returns null both for entries that do not exist and for entries that are unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
  public class UnitBlueprintListing
  {
		private static readonly UnitBlueprintListing instance = new UnitBlueprintListing();
		
		/// <summary>
		/// An explicit static constructor, even an empty one, keeps C# from marking the type
		/// beforefieldinit, so the instance field is initialised no earlier than the first use of
		/// the class.
		/// </summary>
		static UnitBlueprintListing()
		{
		}
		
		private UnitBlueprintListing()
		{
		}
		
		public static UnitBlueprintListing Instance
		{
			get
			{
				return instance;
			}
		}
	

		/// <summary>
		/// A blueprint's position in this list equals (int)SquadTypes for its type.
		/// </summary>
		public List<UnitBlueprint> BlueprintListing = new List<UnitBlueprint>();
		
		public void Init()
		{
			// Every slot must exist before InitBlueprint indexes into it; calling Init a second
			// time would append another full set after the first.
			for( int i = 0; i < (int)SquadTypes.Count; i++)
			{
				BlueprintListing.Add( new UnitBlueprint() );
			}
			
			//LightPusher
			UnitBlueprint _bp = InitBlueprint( SquadTypes.SQUAD_LightPusher );
			_bp.Name = "Light Infantry";
			_bp.MaxLife = 600;
			_bp.CostPrice = 50;
			_bp.BuildTime = 100;
			_bp.VisibilityRange = 100;
			_bp.SquadGenre = SquadGenres.SQUAD_Pusher;
			_bp.FlagType = 1;
			
			_bp.HasMovement = true;
			_bp.MaxSpeed = 0.04f;
			_bp.Accel = 0.001f;
			_bp.Deccel = 0.005f;
			
			_bp.HasCombat = true;
			_bp.Range = 20;
			_bp.ReloadTime = 100;
			_bp.RefireTime = 10;
			_bp.NumberOfShots = 7;
			
			_bp.Available = true;
			
			//HeavyPusher
			_bp = InitBlueprint( SquadTypes.SQUAD_HeavyPusher );
			_bp.Name = "Heavy Infantry";
			_bp.MaxLife = 1200;
			_bp.CostPrice = 75;
			_bp.BuildTime = 100;
			_bp.VisibilityRange = 200;
			_bp.SquadGenre = SquadGenres.SQUAD_Pusher;
			_bp.FlagType = 2;
			
			_bp.HasMovement = true;
			_bp.MaxSpeed = 0.04f;
			_bp.Accel = 0.001f;
			_bp.Deccel = 0.005f;
			
			_bp.HasCombat = true;
			_bp.Range = 20;
			_bp.ReloadTime = 100;
			_bp.RefireTime = 5;
			_bp.NumberOfShots = 14;
			
			_bp.Available = true;
			
			//Skirmisher
			_bp = InitBlueprint( SquadTypes.SQUAD_Skirmisher );
			_bp.Name = "Light Skirmisher";
			_bp.MaxLife = 380;
			_bp.CostPrice = 30;
			_bp.BuildTime = 100;
			_bp.VisibilityRange = 100;
			_bp.SquadGenre = SquadGenres.SQUAD_Skirmisher;
			_bp.FlagType = 4;
			
			_bp.HasMovement = true;
			_bp.MaxSpeed = 0.04f;
			_bp.Accel = 0.001f;
			_bp.Deccel = 0.005f;
			
			_bp.HasCombat = true;
			_bp.Range = 35;
			_bp.ReloadTime = 100;
			_bp.RefireTime = 1;
			_bp.NumberOfShots = 1;
			
			_bp.Available = true;
			
			//Slammer
			_bp = InitBlueprint( SquadTypes.SQUAD_Slammer );
			_bp.Name = "Heavy Cavalry";
			_bp.MaxLife = 100;
			_bp.CostPrice = 30;
			_bp.BuildTime = 100;
			_bp.VisibilityRange = 100;
			_bp.SquadGenre = SquadGenres.SQUAD_Slammer;
			_bp.FlagType = 5;
			
			_bp.HasMovement = true;
			_bp.MaxSpeed = 0.1f;
			_bp.Accel = 0.001f;
			_bp.Deccel = 0.005f;
			
			_bp.HasCombat = true;
			_bp.Range = 10;
			_bp.ReloadTime = 100;
			_bp.RefireTime = 5;
			_bp.NumberOfShots = 5;
			
			_bp.Available = true;

			//Artillery
			_bp = InitBlueprint( SquadTypes.SQUAD_Artillery );
			_bp.Name = "Artillery";
			_bp.MaxLife = 100;
			_bp.CostPrice = 50;
			_bp.BuildTime = 100;
			_bp.VisibilityRange = 100;
			_bp.SquadGenre = SquadGenres.SQUAD_Artillery;
			// Artillery shares FlagType 5 with Heavy Cavalry.
			_bp.FlagType = 5;
			
			_bp.HasMovement = true;
			_bp.MaxSpeed = 0.04f;
			_bp.Accel = 0.001f;
			_bp.Deccel = 0.005f;
			
			_bp.HasCombat = true;
			_bp.Range = 50;
			_bp.ReloadTime = 150;
			_bp.RefireTime = 3;
			_bp.NumberOfShots = 1;
			
			_bp.Available = true;
			
			//Wagon
			_bp = InitBlueprint( SquadTypes.SQUAD_Wagon );
			_bp.Name = "Wagon";
			_bp.MaxLife = 100;
			_bp.CostPrice = 100;
			// The wagon has a build time of 0 and never sets VisibilityRange, so that field stays
			// 0.
			_bp.BuildTime = 0;
			_bp.SquadGenre = SquadGenres.SQUAD_Wagon;
			_bp.FlagType = 7;
			_bp.HasMovement = true;
			_bp.MaxSpeed = 0.04f;
			_bp.Accel = 0.001f;
			_bp.Deccel = 0.005f;
			
			_bp.HasCombat = false;
			
			_bp.Available = true;
			
			//Base
			_bp = InitBlueprint( SquadTypes.SQUAD_Base );
			_bp.Name = "Stockade";
			_bp.MaxLife = 500;
			_bp.CostPrice = 100;
			_bp.BuildTime = 100;
			_bp.VisibilityRange = 200;
			_bp.SquadGenre = SquadGenres.SQUAD_Base;
			_bp.FlagType = 3;
			
			// The base does not move, so its speed fields stay 0.
			_bp.HasMovement = false;
			
			_bp.HasCombat = false;
			
			_bp.Available = true;
		}
		
		public void TestUnitPlacement()
		{
		}
		
		/// <summary>
		/// Returns the slot for filling in without checking Available, unlike GetBlueprint.
		/// </summary>
		public UnitBlueprint InitBlueprint(SquadTypes type)
		{
			return BlueprintListing[(int)type];
		}
		
		public UnitBlueprint GetBlueprint(SquadTypes type)
		{
			// Types at or past the end of the list give null, which includes every type before
			// Init has run; types never marked Available also give null.
			if((int)type >= BlueprintListing.Count) return null;
			UnitBlueprint blueprint = BlueprintListing[(int)type];
			if(!blueprint.Available) return null;
			return blueprint;
		}
	}
}
