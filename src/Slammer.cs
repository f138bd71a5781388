/*
 * Squad variant that takes its name from a shared, rotating name list and builds movement and
 * combat components from its unit blueprint. On each tick it first handles contact with every
 * other squad in the world list. Same-side squads closer than SQUADSEPARATIONDISTANCE are nudged
 * apart. An opposing squad at that range is shoved away hard, while this squad halts, drops its
 * waypoints and broadcasts the cleared path. After the components update, the body turns toward
 * its velocity and slows on bends or marked tiles. The base Update then syncs health and graphics.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace MIRELIX
{
    public class Slammer : Squad
    {
        public Slammer()
        {
            SquadGenre = SquadGenres.SQUAD_Slammer;
        }

        /// <summary>
        /// This function runs whenever a new Slammer squad is created
        /// </summary>
        public override void Init(int genre, Vector3 position, int combatside, int allegiance)
        {
            /// Name them
            Squad.usedsquadnames %= World.Instance.SquadNames.Count;
            // The static counter is wrapped to the list size just before this, so names cycle:
            // with 5 names, the sixth Slammer gets index 0 again. Name must be set before
            // base.Init, because that call builds the floating description from Name.
            Name = (string)World.Instance.SquadNames[Squad.usedsquadnames++];
            Direction = Vector3.UnitZ;

            /// Initialize Squad
            base.Init(genre, position, combatside, allegiance);

            DesignationInfo = Name.ToUpper() + ": ";
            DesignationInfo += "Slammer\n";

            UnitBlueprint unitblueprint = UnitBlueprintListing.Instance.GetBlueprint(SquadType);

            /// Initialize Movement	
            Movement = new MovementComponent(this);

            /// Initialize Combat
            Combat = new CombatComponent(this);

            Movement.Init();
            // Range and fire timing come from the blueprint looked up by SquadType, which this
            // class does not set.
            Combat.Init(unitblueprint.Range, unitblueprint.ReloadTime, unitblueprint.RefireTime, unitblueprint.NumberOfShots);
        }
        /// <summary>
        /// This updates graphics and all components
        /// </summary>
        public override void Update()
        {
            foreach (Squad squad in World.Instance.SquadList)
            {
                if (squad == this)
                {
                    continue;
                }

                // Enemies are tested against the same-side distance of 10, not
                // SQUADHOSTILESEPARATIONDISTANCE.
                if (Cleanbox.InRange(Position, squad.Position, SQUADSEPARATIONDISTANCE))
                {
                    if (squad.CombatSide == CombatSide)
                    {
                        Vector3 direction = squad.Position - Position;
                        // A zero vector cannot be normalized, so squads standing on the same point
                        // get a random 2D direction.
                        if (direction == Vector3.Zero) direction = Cleanbox.RandomOffset2D(1f);
                        direction.Normalize();

                        // Dividing the unit vector by 10 gives a nudge of length 0.1 for each
                        // close pair on each tick, split equally and oppositely between the two
                        // squads.
                        direction = direction / SQUADSEPARATIONDISTANCE;
                        squad.Push += direction;
                        Push -= direction;
                    }
                    else
                    {
                        Vector3 direction = squad.Position - Position;
                        if (direction == Vector3.Zero) direction = Cleanbox.RandomOffset2D(1f);
                        direction.Normalize();
                        // The opposing squad is pushed 600 units' worth away. This squad then
                        // stops where it is, and the cleared waypoints are also sent through
                        // NetworkHandler.
                        direction *= 600f;

                        squad.Push += direction;
                        Movement.Speed = 0;
                        Movement.WaypointList.Clear();
                        Movement.Destination = Position;
                        NetworkHandler.SendClearWaypoints(GUID, Position);
                    }
                }
            }

            Movement.Update();
            Combat.Update();

            //Rotation
            if (Movement.Velocity.LengthSquared() > 0.00003f)
            { 
                Direction = Movement.Velocity;
                Direction.Normalize();

                float ang = Cleanbox.AngFromPoint(Vector3.Zero, Direction);
                // When the heading is nearer to Angle plus half a turn, Angle is flipped first, so
                // the turn that follows starts from the closer of the two facings.
                if (Cleanbox.AngDist(Angle, ang) > Cleanbox.AngDist(Angle + 3.14f, ang))
                    Angle += 3.14f;

                Angle = Cleanbox.TurnAngle(Angle, ang, 0.003f);
                //Slow down at bends
                if (Cleanbox.AngDist(Angle, ang) > 0.01f || CurrentMapTile != ' ')
                {
                    // Speed drops by 20% on every tick that the condition holds, for example 10 to
                    // 8 to 6.4.
                    Movement.Speed *= 0.8f;
                }

                //Rotate the squadbody
                SquadBody.Orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, Angle);
            }

            // The base update runs last, so the minimap symbol, body, flag and fog-of-war quad use
            // the position after movement.
            base.Update();
        }

        public override void Terminate()
        {
            // Components are shut down before base.Terminate destroys the graphics quads and
            // overlays.
            Movement.Terminate();
            Combat.Terminate();

            base.Terminate();
        }
    }
}
