using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using VELDATIX.Cartography;

namespace MIRELIX
{
    /// <summary>
    /// Orders for a squad the computer moves: going to a base site along the pathfinder's route,
    /// and standing to fight back when hit.
    /// </summary>
    public class ComputerAIComponent
    {
        public Squad Parent;

        public ComputerAIComponent(Squad parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Picks one base site at random and follows the trimmed A* path to it. Without a path the
        /// squad keeps its current orders.
        /// </summary>
        public void GoToRandomBase()
        {
            List<BaseSite> sites = World.Instance.BaseSiteList;
            if (sites.Count == 0) return;

            // The Min keeps the index inside the list if RandomNo rounds up to 1.
            int index = Math.Min((int)(Cleanbox.RandomNo() * sites.Count), sites.Count - 1);
            Vector3 dest = sites[index].Position;

            EnemyPlayer pathfinder = World.Instance.enemyplayer;
            Node[] path = pathfinder.FindPath(Parent.Position, dest);
            if (path != null)
            {
                pathfinder.FollowPath(Parent, pathfinder.TrimNodeList(path), dest);
            }
        }

        /// <summary>
        /// The squad stops advancing for its next movement update, so it stays to fight back.
        /// </summary>
        public void BeenHit()
        {
            Parent.Movement.HaltAdvance = true;
        }
    }
}
