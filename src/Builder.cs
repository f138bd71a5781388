/*
 * Sets up and runs an unarmed squad that draws its name from the same shared counter and
 * SquadNames list as Artillery and owns only a movement component. Update steps that component
 * before the base update, and Terminate ends it before the base.
 */
using System;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// An unarmed worker squad that only walks.
    /// </summary>
    public class Builder : Squad
    {
        public Builder()
        {
            SquadGenre = SquadGenres.SQUAD_Builder;
        }

        public override void Init(int genre, Vector3 position, int combatside, int allegiance)
        {
            // Both squad kinds wrap this one static counter, so their names come from a single
            // sequence. An empty SquadNames makes this modulus throw DivideByZeroException.
            Squad.usedsquadnames %= World.Instance.SquadNames.Count;
            Name = (string)World.Instance.SquadNames[Squad.usedsquadnames++];
            Direction = Vector3.UnitZ;

            base.Init(genre, position, combatside, allegiance);

            DesignationInfo = Name.ToUpper() + ": ";
            DesignationInfo += "Builder\n";

            Movement = new MovementComponent(this);
            Movement.Init();
        }

        public override void Update()
        {
            Movement.Update();
            base.Update();
        }

        public override void Terminate()
        {
            Movement.Terminate();
            base.Terminate();
        }
    }
}
