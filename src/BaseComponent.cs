/*
 * Defines the pluggable parts of a base: each component holds its owning Parent and is driven by
 * Init and then repeated Update calls, with GetDisplayInfo giving a status line or an empty
 * string. Resource stocks supply that grows over time and moves between bases in Wagon squads.
 * Construction runs a timed build order paid through Parent.UseResource and refunded to the silos
 * on cancel. Turret scans World.Instance.SquadList for enemies and fires salvos, and Repair pulls
 * squads out of the world lists and puts them back. Tanarec.Instance.UpdateCount paces the timed
 * work.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
	public class BaseComponent
	{
		/// <summary>
		/// Owning base, through which subclasses reach the world position, combat side, allegiance
		/// and resource pool; it must be set before Update or any order call, since those
		/// dereference it.
		/// </summary>
		public Base Parent;

		public int Count = 0;

		public bool Operational = false;

		public string ComponentName = "";

		/// <summary>
		/// Subclasses set ComponentName here, so the name stays empty until Init runs.
		/// </summary>
		public virtual void Init()
		{

		}

		public virtual void Update()
		{

		}

		/// <summary>
		/// An empty string means there is nothing to show; Construction returns it once a build is
		/// done.
		/// </summary>
		public virtual string GetDisplayInfo()
		{
			return "";
		}

		public BaseComponent()
		{

		}
	}

	public class Resource : BaseComponent
	{
		public int ProducerCount = 0;
		public int SiloCount = 0;
		public int Production = 1;
		public int Supply = 0;
		public int StorageCapacity = 1000;

		public override string GetDisplayInfo()
		{
			return "Resource: " + Supply.ToString() + "/" + StorageCapacity.ToString();
		}

		public override void Init()
		{
			ComponentName = "Resource";
		}

		/// <summary>
		/// Every 200th update adds Production, clamped to StorageCapacity; at the default
		/// Production of 1, filling from 0 to 1000 takes 200,000 updates.
		/// </summary>
		public override void Update()
		{
			if (Tanarec.Instance.UpdateCount % 200 == 0)
			{
				Supply += Production;
				if (Supply > StorageCapacity) Supply = StorageCapacity;
			}
		}

		/// <summary>
		/// Loads at most 100 supply into a new wagon spawned within a small random offset of the
		/// base; with Supply 70 the wagon carries 70 and Supply drops to 0, and with nothing stored
		/// no wagon is made.
		/// </summary>
		public void GenerateCaravan()
		{
			if (Supply > 0)
			{
				Console.WriteLine(Supply);
				int transporterAmount = 100;
				if (Supply < transporterAmount) transporterAmount = Supply;
				Supply -= transporterAmount;

				Wagon wagon = (Wagon)World.Instance.CreateSquad((int)SquadTypes.SQUAD_Wagon, (int)SquadGenres.SQUAD_Wagon, Parent.Position + Cleanbox.RandomOffset2D(2f), Parent.CombatSide, Parent.Allegiance);
				wagon.Supply = transporterAmount;
			}
		}

		/// <summary>
		/// All or nothing: a delivery that would overflow storage is refused and the wagon stays in
		/// the world, e.g. Supply 950 plus a 100-load wagon exceeds 1000. An accepted wagon is
		/// queued on RemovalSquadList rather than removed during the call.
		/// </summary>
		public void ReceiveCaravan(Wagon wagon)
		{
			if (Supply + wagon.Supply > StorageCapacity) return;
			
			Supply += wagon.Supply;
			World.Instance.RemovalSquadList.Add(wagon);
		}
	}

	class Radar : BaseComponent
	{
		private int Range;

		public override void Init()
		{
			ComponentName = "Radar";
		}

		public override void Update()
		{

		}
	}

	class Turret : BaseComponent
	{
		private int Range = 40;

		private int Refire;
		private int RefireTime = 200;

		public override void Init()
		{
			ComponentName = "Turret";
		}

		/// <summary>
		/// Refire counts down once per update; when a scan finds no target it is reset to 2, so
		/// idle scans happen every third update. A hit sets the longer delay of RefireTime plus a
		/// random extra.
		/// </summary>
		public override void Update()
		{
			// Check for refiring
			if (Refire > 0)
			{
				Refire--;
			}
			else
			{	
				Refire = 2;
				// The loop does not stop at the first target, so every enemy squad in range in the
				// same pass gets its own four-shot salvo, and the delay set for the last one is
				// the one kept.
				foreach (Squad squad in World.Instance.SquadList)
				{
					// Check for same Combat Side
					if (squad.CombatSide == Parent.CombatSide) continue;
					// Check for self
					if (squad == Parent) continue;

					if (Cleanbox.InRange(Parent.Position, squad.Position, Range))
					{
						Refire = RefireTime + (int)(Cleanbox.RandomNo() * 50);

						ShellSalvo salvo = (ShellSalvo)World.Instance.CreateSalvo(Parent, squad);
						salvo.NumberOfShots = 4;
						salvo.RefireTime = 15;
					}
				}
			}
		}
	}

	class Shield : BaseComponent
	{
		private int Range;

		public override void Init()
		{
			ComponentName = "Shield";
		}

		public override void Update()
		{

		}
	}

	class Construction : BaseComponent
	{
		/// <summary>
		/// -99 marks no order; Construct replaces it and CancelConstruct restores it.
		/// </summary>
		private int ConstructionItemType = -99;

		private ConstructionTypes ConstructionType;
		public int BuildAmount;
		public int BuildTime;
		public int BuildCost;
		/// <summary>
		/// Spawn point for unit orders, fixed when the order is placed in Construct.
		/// </summary>
		private Vector3 Position;

		public override void Init()
		{
			ComponentName = "Construction";
		}

		/// <summary>
		/// Progress advances on every 10th update, so a BuildTime of 100 takes 1000 updates. The
		/// first guard stops work once done, or when no order was accepted since BuildTime is then
		/// 0; the second check fires the completion step only on the update where BuildAmount
		/// reaches BuildTime.
		/// </summary>
		public override void Update()
		{
			if (BuildAmount >= BuildTime) return;

			if (Tanarec.Instance.UpdateCount % 10 == 0)
			{
				BuildAmount++;
			}

			if (BuildAmount >= BuildTime)
			{
				
				if (ConstructionType == ConstructionTypes.CONSTRUCT_Unit)
				{
					switch (ConstructionItemType)
					{
						case (int)SquadTypes.SQUAD_LightPusher:
							World.Instance.CreateSquad((int)SquadTypes.SQUAD_LightPusher, (int)SquadGenres.SQUAD_Pusher, Position, Parent.CombatSide, Parent.Allegiance);
							break;

						case (int)SquadTypes.SQUAD_HeavyPusher:
							World.Instance.CreateSquad((int)SquadTypes.SQUAD_HeavyPusher, (int)SquadGenres.SQUAD_Pusher, Position, Parent.CombatSide, Parent.Allegiance);
							break;

						case (int)SquadTypes.SQUAD_Skirmisher:
							World.Instance.CreateSquad((int)SquadTypes.SQUAD_Skirmisher, (int)SquadGenres.SQUAD_Skirmisher, Position, Parent.CombatSide, Parent.Allegiance);
							break;

						case (int)SquadTypes.SQUAD_Slammer:
							World.Instance.CreateSquad((int)SquadTypes.SQUAD_Slammer, (int)SquadGenres.SQUAD_Slammer, Position, Parent.CombatSide, Parent.Allegiance);
							break;

						case (int)SquadTypes.SQUAD_Artillery:
							World.Instance.CreateSquad((int)SquadTypes.SQUAD_Artillery, (int)SquadGenres.SQUAD_Artillery, Position, Parent.CombatSide, Parent.Allegiance);
							break;

						case (int)SquadTypes.SQUAD_Builder:
							// Builders get an extra small random offset on top of the spawn point.
							World.Instance.CreateSquad((int)SquadTypes.SQUAD_Builder, (int)SquadGenres.SQUAD_Builder, Position + Cleanbox.RandomOffset2D(1f), Parent.CombatSide, Parent.Allegiance);
							break;
					}
				}
				if (ConstructionType == ConstructionTypes.CONSTRUCT_Component)
				{
					// For component orders the item type is read as a BaseComp value and added to
					// the parent base.
					Parent.AddBaseComponent((BaseComp)ConstructionItemType);
				}

				SoundManager.Instance.Play("BaseCreated");
				// A finished order has nothing left for D0 to refund.
				BuildCost = 0;
			}
		}

		public override string GetDisplayInfo()
		{
			if (BuildAmount >= BuildTime) return "";
			return "Constructing: " + BuildAmount.ToString() + "/" + BuildTime.ToString();
		}

		/// <summary>
		/// Resets the order, then tries to charge the parent; true means an order was accepted,
		/// i.e. BuildTime ended above 0. If UseResource refuses the cost, BuildTime stays 0 and
		/// Update does nothing.
		/// </summary>
		public bool Construct(ConstructionTypes constructiontype, int constructionitemtype)
		{
			ConstructionType = constructiontype;
			ConstructionItemType = constructionitemtype;

			BuildAmount = 0;
			BuildTime = 0;
			BuildCost = 0;

			UnitBlueprint blueprint;
			if (ConstructionType == ConstructionTypes.CONSTRUCT_Component)
			{
				switch ((BaseComp)ConstructionItemType)
				{
					case BaseComp.COMPONENT_Radar:
						// Radar costs nothing, so BuildCost stays 0 and cancelling refunds
						// nothing.
						if (Parent.UseResource(0))
						{
							BuildAmount = 0;
							BuildTime = 100;
						}
						break;

					case BaseComp.COMPONENT_Shield:
						if (Parent.UseResource(50))
						{
							BuildAmount = 0;
							BuildTime = 100;
							BuildCost = 50;
						}
						break;

					case BaseComp.COMPONENT_Turret:
						if (Parent.UseResource(30))
						{
							BuildAmount = 0;
							BuildTime = 100;
							BuildCost = 30;
						}
						break;

					// Any other component gets a 100-tick build with no charge and no refund.
					default:
						BuildTime = 100;
						break;
				}
			}
			else
			{
				Position = Parent.Position + Cleanbox.RandomOffset2D(2f);
				BuildAmount = 0;
				BuildTime = 0;

				blueprint = UnitBlueprintListing.Instance.GetBlueprint((SquadTypes)constructionitemtype);
				// A blueprint without a BuildTime (the Wagon, made with E) is no order and is not
				// charged.
				if (blueprint != null && blueprint.BuildTime > 0)
				{
					if (Parent.UseResource(blueprint.CostPrice))
					{
						BuildCost = blueprint.CostPrice;
						BuildTime = blueprint.BuildTime;
					}
				}
			}

			if (BuildTime > 0)
				return true;

			return false;
		}

		/// <summary>
		/// Returns BuildCost to the silos capped at their capacity, so part of a refund can be
		/// lost; e.g. 30 returned to 990 of 1000 leaves 1000.
		/// </summary>
		public void CancelConstruct()
		{
			ConstructionItemType = -99;
			BuildAmount = 0;
			BuildTime = 0;
			Parent.GetResourceSilos().Supply += BuildCost;
			if (Parent.GetResourceSilos().Supply > Parent.GetResourceSilos().StorageCapacity)
			{
				Parent.GetResourceSilos().Supply = Parent.GetResourceSilos().StorageCapacity;
			}
			BuildCost = 0;
		}
	}

	class Repair : BaseComponent
	{
		private int RepairAmount;
		private List<Squad> GarrisonedUnits = new List<Squad>();

		public override void Init()
		{
			ComponentName = "Repair";
		}

		public override void Update()
		{
		}

		/// <summary>
		/// Takes the squad out of the world list and, for combat sides 0 and 1, out of its per-side
		/// list, then holds it here; Ungarrison reverses each step, so the two must be paired to
		/// bring the squad back into the world.
		/// </summary>
		public void Garrison(Squad squad)
		{
			World.Instance.SquadList.Remove(squad);

			if (squad.CombatSide >= 0 && squad.CombatSide <= 1)
			{
				World.Instance.SquadListByCombatSide[squad.CombatSide].Remove(squad);
			}

			GarrisonedUnits.Add(squad);
		}

		public void Ungarrison(Squad squad)
		{
			World.Instance.SquadList.Add(squad);

			if (squad.CombatSide >= 0 && squad.CombatSide <= 1)
			{
				World.Instance.SquadListByCombatSide[squad.CombatSide].Add(squad);
			}

			GarrisonedUnits.Remove(squad);
		}
	}
}
