using System;
using Microsoft.Xna.Framework;


namespace MIRELIX
{
    /// <summary>
    /// Shield protecting a unit from fire, raised towards the direction a shot came from.
    /// Recharges silently after use.
    /// </summary>
    public class ShieldComponent
    {
        public Squad Parent;
        public Vector3 ShieldOffset;
        private GraphicsQuad shieldscenenode;
        int Recharge = 0;
        int MaxRecharge = 1000;
        public int Charge = 0;
        public int MaxCharge = 2000;
        public float Direction = 0;
        public float ShieldDistanceFromUnit = 7;

        /// <summary>
        /// Normal Constructor
        /// </summary>
        /// <param name="parent"></param>
        public ShieldComponent(Squad parent)
        {
            // Until the first hit, the shield sits ShieldDistanceFromUnit (7) units along +Z from
            // the unit.
            ShieldOffset = new Vector3(0, 0, ShieldDistanceFromUnit);
            Parent = parent;
        }

        /// <summary>
        /// Initialise the Shield
        /// </summary>
        public void Init()
        {
            shieldscenenode = Tanarec.Instance.CreateGraphicsQuad("Shield");
            shieldscenenode.Visible = false;
        }

        /// <summary>
        /// Update this every cylce it's on.
        /// </summary>
        public void Update()
        {
            // The shield follows the unit every Update and keeps the offset from the last hit.
            shieldscenenode.Position = Parent.Position + ShieldOffset;
            // Both counters drop by one per Update. With the defaults, a raised shield shows for
            // 2000 updates, but a new hit can re-aim it after 1000.
            if (Recharge > 0)
            {
                Recharge--;
            }
            if (Charge > 0)
            {
                Charge--;
                if (Charge <= 0)
                {
                    shieldscenenode.Visible = false;
                }
            }
        }

        /// <summary>
        /// Remove it when we close down
        /// </summary>
        public void Terminate()
        {
            Tanarec.Instance.DestroyGraphicsQuad(shieldscenenode);
        }


        /// <summary>
        /// Fired on from the given direction, here is where you raise the shield.
        /// </summary>
        /// <param name="bulletsource">Direction where the shot came from.</param>
        public void FiredOnFrom(Vector3 bulletsource)
        {
            // The AI is told about every hit, even when no shield rises.
            Parent.ComputerAI.BeenHit();
            //Are we recharged? No? Leave now.
            if (Recharge > 0)
            {
                return;
            }
            //Are we on a water square, we don't get shields
            if (Parent.CurrentMapTile == 'W')
            {
                return;
            }
            // Reset only when the shield actually rises, so a blocked or water hit does not
            // restart the wait.
            Recharge = MaxRecharge;
            Charge = MaxCharge;
            // Yaw about Y from the unit toward the shooter, measured in the XZ plane only.
            Direction = Cleanbox.AngFrom(Parent.Position.X, Parent.Position.Z, bulletsource.X, bulletsource.Z);
            // The offset points from the unit to the shooter and is scaled to 7 units. A source 30
            // along X and 40 along Z gives (4.2, 0, 5.6). A source at the unit's own position
            // gives a zero vector, and Normalize turns that into NaN.
            ShieldOffset = bulletsource - Parent.Position;
            ShieldOffset.Normalize();
            ShieldOffset *= ShieldDistanceFromUnit;
            shieldscenenode.Orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, Direction);
            shieldscenenode.Visible = true;
        }
    }
}
