/*
 * A squad kind that, each update, pushes itself apart from nearby squads and stops advancing or
 * backs away when it nears the weapon range of enemy squads that are not skirmishers or artillery.
 * It then runs its movement and combat components and turns its body toward its heading. Init
 * takes a name from the world's list and builds both components, the combat one from the blueprint
 * for its type.
 */
using System;
using Microsoft.Xna.Framework;



namespace MIRELIX
{
	public class Skirmisher : Squad
	{
		public Skirmisher()
		{
			SquadGenre = SquadGenres.SQUAD_Skirmisher;
		}
			
		public override void Init(int genre, Vector3 position, int combatside, int allegiance)
		{
			// The index wraps to the list size before a name is taken, so after the last name the
			// list starts over.
			usedsquadnames %= World.Instance.SquadNames.Count;
			Name = (string)World.Instance.SquadNames[usedsquadnames++];			

			//Settings
			Direction = Vector3.UnitZ;

			// The base init runs after Name and Direction are set and before the components are
			// built; SquadType, used for the blueprint lookup, is only read after it.
			base.Init(genre, position, combatside, allegiance);

			//Assign gui elements
			DesignationInfo = Name.ToUpper() + ": ";
			DesignationInfo += "Skirmisher\n";

			Movement = new MovementComponent(this);
			Combat = new CombatComponent(this);

			UnitBlueprint Blueprint = UnitBlueprintListing.Instance.GetBlueprint(SquadType);

			Movement.Init();
			Combat.Init(Blueprint.Range, Blueprint.ReloadTime, Blueprint.RefireTime, Blueprint.NumberOfShots);


		}

		public override void Update()
		{
			foreach (Squad squad in World.Instance.SquadList) {
				if (squad == this) continue;

				// Squads within 10 units are each pushed half a unit apart, in opposite
				// directions. Two squads on the same point take a random direction.
				if (Cleanbox.InRange(Position, squad.Position, SQUADSEPARATIONDISTANCE)) { 
					Vector3 dir = squad.Position - Position;
					if (dir == Vector3.Zero) dir = Cleanbox.RandomOffset2D(1f);
					dir.Normalize();
					dir /= 2;
					squad.Push += dir;
					Push -= dir;
				}

				if (squad.CombatSide != CombatSide) {
					if (squad.Combat != null && squad.SquadGenre != SquadGenres.SQUAD_Skirmisher && squad.SquadGenre != SquadGenres.SQUAD_Artillery) {
						Vector3 velocity = Movement.Destination - Position;
						velocity.Normalize();

						// Looks three units ahead along the line to the destination, and stops the
						// advance once that point is within the enemy's range plus 11; an enemy
						// range of 30 halts at 41.
						if (Cleanbox.InRange(Position + velocity * 3, squad.Position, squad.Combat.Range+11)) {
							Movement.HaltAdvance = true;
						}
						// One unit tighter (range plus 10): if the next position falls inside it,
						// Push moves away from the enemy by 20, forty times the half-unit
						// separation push.
						if (Cleanbox.InRange(Position +Movement.Velocity, squad.Position, squad.Combat.Range+10))
						{
							Vector3 dir = squad.Position - Position;
							if (dir == Vector3.Zero) dir = Cleanbox.RandomOffset2D(1f);
							dir.Normalize();

							
							Push -= dir * 20;

							}
						
					}
				}	
			}

			Movement.Update();
			Combat.Update();

			// Turns only when speed squared exceeds 0.00003 (a speed of about 0.0055), so a nearly
			// stopped squad keeps its facing.
			if(Movement.Velocity.LengthSquared() > 0.00003f ) {
				Direction = Movement.Velocity;
				Direction.Normalize();

				float NewDirection = Cleanbox.AngFromPoint(Vector3.Zero, Direction);
				// If the reversed facing (Angle plus 3.14, about half a turn) is nearer the new
				// heading, the body flips first, so it can move backward without turning all the
				// way round.
				if (Cleanbox.AngDist(Angle, NewDirection) > Cleanbox.AngDist(Angle + 3.14f, NewDirection)) Angle += 3.14f;
				Angle  = Cleanbox.TurnAngle(Angle, NewDirection,  0.003f);
				SquadBody.Orientation= Quaternion.CreateFromAxisAngle(Vector3.UnitY, Angle);
				
				
			}

			base.Update();
		}

		public override void Terminate()
		{
			Movement.Terminate();
			Combat.Terminate();
			base.Terminate();
		}

	}
}
