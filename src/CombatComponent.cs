using System;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// Fires a salvo of shells at the nearest enemy in range, then reloads.
    /// </summary>
    public class CombatComponent
    {
        public Squad Parent;
        public float Range;
        private int ReloadTime;
        private int RefireTime;
        private int NumberOfShots;
        private int Reload = 0;

        public CombatComponent(Squad parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// The values come from the squad's blueprint: reloadTime updates between salvos, and
        /// numberOfShots shells per salvo, one every refireTime updates.
        /// </summary>
        public void Init(float range, int reloadTime, int refireTime, int numberOfShots)
        {
            Range = range;
            ReloadTime = reloadTime;
            RefireTime = refireTime;
            NumberOfShots = numberOfShots;
            Reload = 0;
        }

        public void Update()
        {
            if (Reload > 0)
            {
                Reload--;
                return;
            }

            // Squared distances keep the order, so the nearest squad of any other side wins; on a
            // tie the first one in the list does.
            Squad target = null;
            float nearest = Range * Range;
            foreach (Squad squad in World.Instance.SquadList)
            {
                if (squad.CombatSide == Parent.CombatSide) continue;

                float dist = Cleanbox.Dist3DSquared(Parent.Position, squad.Position);
                if (dist < nearest)
                {
                    nearest = dist;
                    target = squad;
                }
            }

            // With no target the squad stays loaded and looks again on the next update.
            if (target != null)
            {
                ShellSalvo salvo = (ShellSalvo)World.Instance.CreateSalvo(Parent, target);
                salvo.NumberOfShots = NumberOfShots;
                salvo.RefireTime = RefireTime;
                Reload = ReloadTime;
            }
        }

        public void Terminate()
        {
        }
    }
}
