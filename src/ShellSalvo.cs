using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// A volley of shells: one shot every RefireTime updates until NumberOfShots are spent. The
    /// first shot lands on the update the salvo is created.
    /// </summary>
    public class ShellSalvo : Salvo
    {
        /// <summary>
        /// Damage of one shell; a raised shield halves it.
        /// </summary>
        public const int SHOTDAMAGE = 10;

        public int RefireTime = 1;
        private int Refire = 0;

        public override void Update()
        {
            if (NumberOfShots <= 0) return;

            Refire--;
            if (Refire > 0) return;
            Refire = RefireTime;
            NumberOfShots--;

            // The shield is checked before this shot raises it, so only a shield already up
            // halves the damage.
            int damage = SHOTDAMAGE;
            if (Target.Shield != null && Target.Shield.Charge > 0)
            {
                damage /= 2;
            }
            Target.TakeDamage(damage);
            ExplosionManager.Instance.CreateExplosion(0, Target.Position, 0.1f);

            if (Target.Shield != null)
            {
                Target.Shield.FiredOnFrom(Source.Position);
            }
            World.Instance.enemyplayer.UnitHit(Source, Target);
        }
    }
}
