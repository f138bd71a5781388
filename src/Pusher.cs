using System;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// Line infantry, light or heavy by its SquadType. It walks, fires salvos, raises a shield
    /// toward whoever shoots it, and stands to fight back when hit.
    /// </summary>
    public class Pusher : Squad
    {
        public Pusher()
        {
            SquadGenre = SquadGenres.SQUAD_Pusher;
        }

        /// <summary>
        /// This function runs whenever a new Pusher squad is created
        /// </summary>
        public override void Init(int genre, Vector3 position, int combatside, int allegiance)
        {
            /// Name them
            Squad.usedsquadnames %= World.Instance.SquadNames.Count;
            Name = (string)World.Instance.SquadNames[Squad.usedsquadnames++];
            Direction = Vector3.UnitZ;

            /// Initialize Squad
            base.Init(genre, position, combatside, allegiance);

            DesignationInfo = Name.ToUpper() + ": ";
            DesignationInfo += "Pusher\n";

            UnitBlueprint unitblueprint = UnitBlueprintListing.Instance.GetBlueprint(SquadType);

            /// Initialize Components
            Movement = new MovementComponent(this);
            Combat = new CombatComponent(this);
            Shield = new ShieldComponent(this);
            // Shield.FiredOnFrom tells the AI about every hit, so the two always come together.
            ComputerAI = new ComputerAIComponent(this);

            Movement.Init();
            Combat.Init(unitblueprint.Range, unitblueprint.ReloadTime, unitblueprint.RefireTime, unitblueprint.NumberOfShots);
            Shield.Init();
        }

        /// <summary>
        /// This updates graphics and all components
        /// </summary>
        public override void Update()
        {
            CheckSeparationDistance();

            Movement.Update();
            Combat.Update();
            Shield.Update();

            //Rotation
            if (Movement.Velocity.LengthSquared() > 0.00003f)
            {
                Direction = Movement.Velocity;
                Direction.Normalize();

                float ang = Cleanbox.AngFromPoint(Vector3.Zero, Direction);
                // Turns the short way, front or back first, as the Slammer does.
                if (Cleanbox.AngDist(Angle, ang) > Cleanbox.AngDist(Angle + 3.14f, ang))
                    Angle += 3.14f;

                Angle = Cleanbox.TurnAngle(Angle, ang, 0.003f);

                //Rotate the squadbody
                SquadBody.Orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, Angle);
            }

            base.Update();
        }

        public override void Terminate()
        {
            // Components are terminated before base.Terminate destroys the squad's graphics.
            Movement.Terminate();
            Combat.Terminate();
            Shield.Terminate();

            base.Terminate();
        }
    }
}
