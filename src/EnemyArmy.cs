/*
 * Models one computer-controlled army as a group of squads that marches between base sites and
 * reacts when attacked. Init spawns the squads, and Update culls dead squads and, every eleventh
 * update, recomputes the army's centre, counts down boredom and picks a new base once the
 * destination is reached or boredom runs out. BeenHit and CallForHelp let armies cooperate by
 * reading and rewriting each other's public fields through the enemy player's army list.
 * GoToPosition turns a target point into a path for each squad.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    public class EnemyArmy
    {
        public List<Squad> SquadList = new List<Squad>();
        /// <summary>
        /// Dead squads are gathered here first because removing from SquadList while a foreach
        /// walks it would throw; the list is emptied after each pass.
        /// </summary>
        private List<Squad> SquadRemovalList = new List<Squad>();
        public Vector3 ArmyPos;
        public Vector3 Destination;
        /// <summary>
        /// Counted down by one on every eleventh update and held at 0 once it gets there.
        /// </summary>
        public int PlayerEncounteredTimer = 0;
        public Vector3 PlayerPosition;
        /// <summary>
        /// Set when this army answers another army's call for help; both assisting flags are
        /// cleared when boredom runs out.
        /// </summary>
        public bool Assisting = false;
        public bool AssistingBase = false;
        public BaseSite BaseTarget = null;
        /// <summary>
        /// Ticks down once per eleven updates, so a value of 150 lasts about 1650 updates; at 0 the
        /// army drops what it was doing and seeks a new base.
        /// </summary>
        public int Boredom = 0;

        public void Init(Vector3 armypos)
        {
            ArmyPos = armypos;
            Destination = ArmyPos;
            // Three spawn attempts, each at a random offset around the army position; attempts
            // landing on a 'D' or 'M' tile are skipped rather than retried, so an army can start
            // with fewer than three squads, or none.
            for (int i = 0; i < 3; i++)
            {
                Vector3 npos = Cleanbox.RandomOffset2D(10) + ArmyPos;
                char tile = World.Instance.Map.GetMapTile(npos);

                if (tile == 'D' || tile == 'M')
                    continue;
                Squad ns = World.Instance.CreateSquad((int)SquadTypes.SQUAD_LightPusher, (int)SquadGenres.SQUAD_Pusher, npos, World.Instance.enemyplayer.CombatSide, 1);
                SquadList.Add(ns);
            }
            // Scales RandomNo by 150 and adds 150, so a roll of 0.5 gives 225.
            Boredom = (int)(Cleanbox.RandomNo() * 150 + 150);
        }

        public void Update()
        {
            foreach (Squad ns in SquadList)
            {
                if (ns.Life <= 0)
                {
                    SquadRemovalList.Add(ns);
                }
            }
            foreach (Squad ns in SquadRemovalList)
            {
                SquadList.Remove(ns);
            }
            SquadRemovalList.Clear();
            // The slower army logic runs only on updates whose count divides by 11, so all the
            // timers below tick in those steps.
            if (Tanarec.Instance.UpdateCount % 11 == 0)
            {
                CalculatePosition();

                Boredom--;
                if (Boredom <= 0)
                {
                    Assisting = false;
                    AssistingBase = false;
                    Boredom = (int)(Cleanbox.RandomNo() * 150 + 150);
                    // If SeekNewBase finds nothing, BaseTarget is null and Destination stays as it
                    // was, so the army keeps its current orders.
                    SeekNewBase();
                    if (BaseTarget != null)
                    {
                        Destination = BaseTarget.Position;
                        GoToPosition(Destination);
                    }
                }

                if (PlayerEncounteredTimer > 0)
                {
                    PlayerEncounteredTimer--;
                }

                // Arriving within 10 units of Destination starts the next base search; Destination
                // changes only when a base is found, so while none is available the search repeats
                // on later ticks.
                if (Cleanbox.InRange(ArmyPos, Destination, 10f))
                {
                    SeekNewBase();
                    if (BaseTarget != null)
                    {
                        Destination = BaseTarget.Position;
                        GoToPosition(Destination);
                    }
                }
            }


        }

        public void BeenHit(Squad source)
        {
            // The attacking squad's position is stored so CallForHelp can send helpers toward it.
            PlayerPosition = source.Position;
            CallForHelp();
        }

        public void Terminate()
        {
            SquadList.Clear();
        }

        public void CallForHelp()
        {
            int helpersCalled = 0;
            foreach (EnemyArmy ea in World.Instance.enemyplayer.EnemyArmyList)
            {
                if (ea == this) { continue; }
                // Another army keeps its own task when it is within 150 units of its target base,
                // that base is occupied, and at least one FRIEND unit is within 50 units of it.
                if (ea.BaseTarget != null)
                {
                    if (Cleanbox.InRange(ea.ArmyPos, ea.BaseTarget.Position, 150))
                    {
                        if (ea.BaseTarget.OccupyingBase != null
                            && World.Instance.CountUnits(ea.BaseTarget.Position, 50, Global.FRIEND) > 0)
                            continue;
                    }
                }

                // While this army has AssistingBase set, no army is recruited, which leaves
                // helpersCalled at 0 and falls through to the move toward the nearest army.
                if (AssistingBase)
                    continue;


                if (Cleanbox.InRange(ea.ArmyPos, ArmyPos, 300))
                {
                    // Recruits get fresh boredom of 100 plus RandomNo scaled by 100, drop their
                    // base target and head for 2 * PlayerPosition - ArmyPos, the caller mirrored
                    // through the player: a caller at (0,0,0) and a player at (10,0,0) send
                    // helpers to (20,0,0), behind the player.
                    ea.Boredom = (int)(Cleanbox.RandomNo() * 100 + 100);
                    ea.BaseTarget = null;
                    ea.Assisting = true;
                    ea.GoToPosition(PlayerPosition - (ArmyPos - PlayerPosition));
                    helpersCalled++;
                }

            }
            // If no army was within 300 units, this army moves toward the closest one instead.
            if (helpersCalled == 0)
            {
                EnemyArmy closestArmy = null;
                // Squared distances are compared, so this start value admits only armies closer
                // than 10000 units.
                float dist = 100000000;
                // This search considers every other army, including those passed over by the skip
                // rules above.
                foreach (EnemyArmy ea in World.Instance.enemyplayer.EnemyArmyList)
                {
                    if (ea == this) { continue; }
                    float NewDistance = (ea.ArmyPos - ArmyPos).LengthSquared();
                    if (NewDistance < dist)
                    {
                        dist = NewDistance;
                        closestArmy = ea;
                    }
                }
                if (closestArmy != null)
                {
                    // Only this army's squads are moved; Destination is left unchanged.
                    GoToPosition(closestArmy.ArmyPos);
                }
            }
        }

        public void CalculatePosition()
        {
            // With no squads left the army keeps its last position.
            if (SquadList.Count == 0) return;
            // Takes the plain average of squad positions: squads at (0,0,0) and (10,0,20) give
            // (5,0,10).
            ArmyPos = Vector3.Zero;
            foreach (Squad ns in SquadList)
            {
                ArmyPos += ns.Position;
            }
            ArmyPos /= SquadList.Count;
        }

        /// <summary>
        /// Prefers the nearest base site no other army targets and falls back to the nearest one
        /// already targeted; sites held by the enemy player's own side are skipped, and if none
        /// remain BaseTarget becomes null.
        /// </summary>
        public void SeekNewBase()
        {
            BaseSite closesite = null;
            float closest = 100000000;

            BaseSite targetedsite = null;
            float closesttargeted = 100000000;

            foreach (BaseSite bs in World.Instance.BaseSiteList)
            {
                if (bs.OccupyingBase != null)
                {
                    if (bs.OccupyingBase.CombatSide == World.Instance.enemyplayer.CombatSide)
                        continue;
                }
                bool targetedByAlly = false;

                foreach (EnemyArmy ea in World.Instance.enemyplayer.EnemyArmyList)
                {
                    if (ea == this) { continue; }
                    if (ea.BaseTarget == bs)
                    {
                        targetedByAlly = true;
                        break;
                    }
                }

                // Squared distance against a start of 1e8 means sites 10000 units away or farther
                // are never chosen.
                float newdis = (bs.Position-ArmyPos).LengthSquared();
                if (targetedByAlly)
                {
                    if (newdis < closesttargeted)
                    {
                        closesttargeted = newdis;
                        targetedsite = bs;
                    }
                    continue;
                }
                
                if (newdis < closest)
                {
                    closest = newdis;
                    closesite = bs;
                }
            }
            BaseTarget = closesite;
            if (closesite == null)
            {
                BaseTarget = targetedsite;
            }
        }

        /// <summary>
        /// Each squad plans its own path from where it stands; a squad for which FindPath returns
        /// null gets no new orders.
        /// </summary>
        public void GoToPosition(Vector3 dest)
        {
            foreach (Squad ns in SquadList)
            {
                VELDATIX.Cartography.Node[] path = World.Instance.enemyplayer.FindPath(ns.Position, dest);
                if (path != null)
                {
                    List<VELDATIX.Cartography.Node> trimmedPath = World.Instance.enemyplayer.TrimNodeList(path);
                    World.Instance.enemyplayer.FollowPath(ns, trimmedPath, dest);
                }
            }
        }
    }
}
