/*
 * Sets up and runs an artillery squad. Init takes the next name from the shared SquadNames cycle
 * and runs the base Squad setup. It then creates movement and combat components, loading the
 * combat one with range, reload time, refire time and shot count from the blueprint for SquadType.
 * Update steps movement, then combat, turns the body toward the velocity, and ends with the base
 * update. Terminate ends both components before the base.
 */
using System;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// Long-range guns: they walk and fire slow single shells, without a shield.
    /// </summary>
    public class Artillery : Squad
    {
        public Artillery()
        {
            SquadGenre = SquadGenres.SQUAD_Artillery;
        }

        public override void Init(int genre, Vector3 position, int combatside, int allegiance)
        {
            // Names cycle through SquadNames, as for every other squad.
            Squad.usedsquadnames %= World.Instance.SquadNames.Count;
            // The modulus above keeps the shared counter a valid index: with 5 names and the
            // counter at 5, it becomes 0, this squad takes the first name and the counter is left
            // at 1. An empty SquadNames makes that modulus throw DivideByZeroException.
            Name = (string)World.Instance.SquadNames[Squad.usedsquadnames++];
            Direction = Vector3.UnitZ;

            base.Init(genre, position, combatside, allegiance);

            DesignationInfo = Name.ToUpper() + ": ";
            DesignationInfo += "Artillery\n";

            UnitBlueprint unitblueprint = UnitBlueprintListing.Instance.GetBlueprint(SquadType);

            Movement = new MovementComponent(this);
            Combat = new CombatComponent(this);

            Movement.Init();
            Combat.Init(unitblueprint.Range, unitblueprint.ReloadTime, unitblueprint.RefireTime, unitblueprint.NumberOfShots);
        }

        public override void Update()
        {
            Movement.Update();
            Combat.Update();

            // Turning is skipped for near-zero speeds, where the normalised direction would be
            // unstable.
            if (Movement.Velocity.LengthSquared() > 0.00003f)
            {
                // Reached only when the squared speed exceeds 0.00003, that is, a speed above
                // about 0.0055.
                Direction = Movement.Velocity;
                Direction.Normalize();

                float ang = Cleanbox.AngFromPoint(Vector3.Zero, Direction);
                // If AngDist gives a larger value from Angle than from Angle + 3.14, Angle is
                // first flipped by 3.14, so TurnAngle works from the nearer of the two.
                if (Cleanbox.AngDist(Angle, ang) > Cleanbox.AngDist(Angle + 3.14f, ang))
                    Angle += 3.14f;
                Angle = Cleanbox.TurnAngle(Angle, ang, 0.003f);
                // Rebuilt from Angle about world Y on each update, so the body only ever yaws.
                SquadBody.Orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, Angle);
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
