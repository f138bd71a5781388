using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// Walks a squad along its queued waypoints at the speeds of its blueprint, adds the pushes it
    /// received and keeps it off deep water and mountains.
    /// </summary>
    public class MovementComponent
    {
        /// <summary>
        /// A waypoint counts as reached within this many units.
        /// </summary>
        public const float ARRIVALDISTANCE = 2f;
        /// <summary>
        /// Push is scaled by this before it moves the squad, so a Slammer's shove of 600 moves a
        /// squad 3 units.
        /// </summary>
        public const float PUSHSCALE = 0.005f;

        public Squad Parent;
        public Vector3 Destination;
        public Queue<Vector3> WaypointList = new Queue<Vector3>();
        public ArrowWayPoints ArrowWaypointList;
        public Vector3 Velocity = Vector3.Zero;
        public float Speed = 0;
        /// <summary>
        /// Set by the squad or its AI to slow down instead of advancing. It holds for one Update.
        /// </summary>
        public bool HaltAdvance = false;

        private float MaxSpeed;
        private float Accel;
        private float Deccel;

        public MovementComponent(Squad parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// The squad's position and type must be set, because the destination starts where the
        /// squad stands and the speeds come from its blueprint.
        /// </summary>
        public void Init()
        {
            UnitBlueprint blueprint = UnitBlueprintListing.Instance.GetBlueprint(Parent.SquadType);
            MaxSpeed = blueprint.MaxSpeed;
            Accel = blueprint.Accel;
            Deccel = blueprint.Deccel;

            Destination = Parent.Position;
            // Side 0 draws blue arrows, every other side red.
            ArrowWaypointList = new ArrowWayPoints(Parent.CombatSide == Global.FRIEND ? 0 : 1);
        }

        public void Update()
        {
            // Reaching the destination takes the next waypoint, if any.
            bool arrived = Cleanbox.InRange(Parent.Position, Destination, ARRIVALDISTANCE);
            if (arrived && WaypointList.Count > 0)
            {
                Destination = WaypointList.Dequeue();
                arrived = Cleanbox.InRange(Parent.Position, Destination, ARRIVALDISTANCE);
            }

            // Slows down when halted or at the last point, otherwise speeds up to MaxSpeed.
            if (HaltAdvance || arrived)
            {
                Speed = Math.Max(Speed - Deccel, 0);
            }
            else
            {
                Speed = Math.Min(Speed + Accel, MaxSpeed);
            }
            HaltAdvance = false;

            Vector3 direction = Destination - Parent.Position;
            direction.Y = 0;
            // At the destination the squad coasts on in its last heading until it stops.
            if (arrived || direction.LengthSquared() == 0)
            {
                direction = Velocity;
            }
            if (direction.LengthSquared() > 0)
            {
                direction.Normalize();
            }
            Velocity = direction * Speed;

            Vector3 step = Velocity + Parent.Push * PUSHSCALE;
            step.Y = 0;
            Parent.Push = Vector3.Zero;

            // A step onto 'D' or 'M' is tried along X alone, then Z alone, so the squad slides
            // along the shore; if both are blocked it stays.
            if (!Passable(Parent.Position + step))
            {
                if (Passable(Parent.Position + new Vector3(step.X, 0, 0)))
                {
                    step.Z = 0;
                }
                else if (Passable(Parent.Position + new Vector3(0, 0, step.Z)))
                {
                    step.X = 0;
                }
                else
                {
                    step = Vector3.Zero;
                }
            }
            Parent.Position += step;
            Parent.CurrentMapTile = World.Instance.Map.GetMapTile(Parent.Position);

            ArrowWaypointList.RemoveBSPPoints(Parent.Position);
        }

        public void Terminate()
        {
            ArrowWaypointList.Terminate();
        }

        private static bool Passable(Vector3 position)
        {
            char tile = World.Instance.Map.GetMapTile(position);
            return tile != 'D' && tile != 'M';
        }
    }
}
