/*
 * Runs the computer-side opponent. At start it places armies and friendly squads, lets squads
 * capture empty base sites, sends nearby armies to defend enemy bases, spawns reinforcements on a
 * fixed update interval, and updates and prunes its armies each tick. Init also builds a grid
 * pathfinding graph over the map. FindPath, TrimNodeList and FollowPath use that graph to turn a
 * search result into a squad's queued waypoints, and every waypoint change is also sent over the
 * network. Init must run before FindPath, because N, PathfindingMapSize and Pathfinder are created
 * there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using VELDATIX.Cartography;
using VELDATIX.LightGeometry;

namespace MIRELIX
{
	public class EnemyPlayer
	{
		/// <summary>
		/// When false, Init, Update and UnitHit return at once, but Terminate still clears the
		/// armies.
		/// </summary>
		public bool Active = true;
		public List<EnemyArmy> EnemyArmyList = new List< EnemyArmy >();
		/// <summary>
		/// Armies found empty during Update are collected here and removed after the loop, because
		/// removing from EnemyArmyList inside its own foreach would throw.
		/// </summary>
		public List<EnemyArmy> EnemyArmyRemovalList = new List< EnemyArmy >();
        /// <summary>
        /// World units per pathfinding grid cell; it is also the spread used for spawn offsets
        /// around a base.
        /// </summary>
        public const float PathfindingTileSize = 10.0f;

        public int CombatSide;

        public AStar Pathfinder;
        /// <summary>
        /// Grid of graph nodes indexed [column, row], that is [X, Z]; a cell is null where the
        /// terrain blocked a node.
        /// </summary>
        public Node[,] N;
        /// <summary>
        /// Grid size in cells; each axis is floor(map size / tile size) + 1.
        /// </summary>
        public Vector2 PathfindingMapSize;
        public Graph G;

		public void Init()
		{
            if (!Active)
                return;

            CombatSide = Global.ENEMY;

            // The pathfinding grid is built before any army is created.
            InitPathfinding();

			for ( int i = 0; i < 6; i++ )
			{
				EnemyArmy newarmy = new EnemyArmy();
                // Six armies start within a 30-unit random spread of (0, 0, -150).
                newarmy.Init(Cleanbox.RandomOffset2D(30.0f) + new Vector3(0, 0, -150));
				EnemyArmyList.Add(newarmy);
			}

            for ( int i = 0; i < 17; i++ )
			{
                // Seventeen friendly light pushers start within a 50-unit spread of (-230, 0,
                // 150).
                Vector3 pos = Cleanbox.RandomOffset2D(50.0f) + new Vector3(-230, 0, 150);

                World.Instance.CreateSquad((int)SquadTypes.SQUAD_LightPusher, (int)SquadGenres.SQUAD_Pusher, pos, Global.FRIEND, 0 );
			}
		}

        public void Update()
		{
            if (!Active)
                return;

			//We iterate only on BaseSites...
			foreach ( BaseSite site in World.Instance.BaseSiteList )
			{
                //If it has no Base, check for squads nearby to capture it.
                foreach ( Squad squad in World.Instance.SquadList )
                {
                    // This is a squared distance, so the capture test below (dist < 100) means
                    // within 10 units, while the defence test (dist < 100 * 100) means within 100
                    // units.
                    float dist = Cleanbox.Dist3DSquared(squad.Position, site.Position);

                    if (site.OccupyingBase == null)
                    {
                        if ( dist < 100 )
                        {
                            //check for enemies. If there are none, capture the base
                            if (World.Instance.CountUnits(site.Position, 35.0f, 1 - squad.CombatSide ) <= 0)
                            {
                                // The opposing side is taken as 1 - CombatSide, so the sides are 0
                                // and 1. The new base belongs to the capturing squad's side, and
                                // the check below sees it in the same pass.
                                site.OccupyingBase = (Base)World.Instance.CreateSquad((int)SquadTypes.SQUAD_Base, (int)SquadGenres.SQUAD_Base, site.Position, squad.CombatSide, squad.CombatSide);
                            }
                        }
                    }

                    if (site.OccupyingBase != null)
                    {
                        //Gotta defend the base
                        if (site.OccupyingBase.CombatSide == Global.ENEMY && squad.CombatSide == Global.FRIEND)
                        {
                            if ( dist < 100 * 100 )
                            {
                                // Every army of the world's enemy player that is not already
                                // assisting a base and lies within 200 units of the site is sent
                                // toward the intruding squad.
                                foreach ( EnemyArmy enemy in World.Instance.enemyplayer.EnemyArmyList )
                                {
                                    if ( enemy.AssistingBase )
                                        continue;

                                    if ( Cleanbox.InRange(enemy.ArmyPos, site.Position, 200) == false )
                                        continue;

                                    // For example, a RandomNo of 0.4 gives 0.4 * 50 + 50 = 70.
                                    enemy.Boredom = (int)(Cleanbox.RandomNo() * 50 + 50);
                                    enemy.BaseTarget = null;
                                    enemy.AssistingBase = true;
                                    enemy.GoToPosition(squad.Position);
                                }
                            }
                        }
                    }
                }

                //Skip sites without Bases
                if (site.OccupyingBase == null)
                    continue;

                //Add units depending on timer
                if (Tanarec.Instance.UpdateCount % 20001 == 0)
                {
                    //Add some to missions...
                    if (site.OccupyingBase.CombatSide == Global.FRIEND)
                    {
                        // For example, a RandomNo of 0.7 gives (int)1.4 + 2 = 3 pushers.
                        int count = (int)(Cleanbox.RandomNo() * 2) + 2;
                        for (int i = 0; i < count; i++)
                        {
                            Vector3 dest = Cleanbox.RandomOffset2D(PathfindingTileSize) + site.OccupyingBase.Position;

                            // Spawn points on 'D' or 'M' tiles are skipped rather than retried, so
                            // fewer squads than count may appear.
                            char tile = World.Instance.Map.GetMapTile(dest);
                            if ((tile == 'D') || (tile == 'M'))
                                continue;
                            World.Instance.CreateSquad((int)SquadTypes.SQUAD_LightPusher, (int)SquadGenres.SQUAD_Pusher, dest, Global.FRIEND, 0);
                        }
                    }
                    else
                    {   
                        // An enemy-held base gains one new army instead of squads.
                        EnemyArmy newarmy = new EnemyArmy();
                        newarmy.Init(Cleanbox.RandomOffset2D(PathfindingTileSize) + site.OccupyingBase.Position);
                        EnemyArmyList.Add(newarmy);
                    }
                }
            }

            // This fires on the same 20001-update tick as the spawns above, whether or not any
            // base exists. The cast assumes the current game state is a BattleGameState.
            if ( Tanarec.Instance.UpdateCount % 20001 == 0 )
                ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("Reinforcements have arrived.");

            //Update the armies, remove empty ones
			foreach ( EnemyArmy army in EnemyArmyList )
			{
				// Each army is checked for emptiness only after its own update in the same tick.
				army.Update();
				
				if ( army.SquadList.Count <= 0 )
				{
					EnemyArmyRemovalList.Add ( army );
				}
			}

			foreach ( EnemyArmy army in EnemyArmyRemovalList )
			{
				EnemyArmyList.Remove(army);
			}

            // Cleared so that armies already removed are not removed again next tick.
            EnemyArmyRemovalList.Clear();

            LocalCombat();
		}

        public void Terminate()
        {
            // Armies are terminated and cleared whether or not Active is set.
            foreach ( EnemyArmy e in EnemyArmyList )
                e.Terminate();
            EnemyArmyList.Clear();

            if ( !Active )
                return;
        }

        public void UnitHit(Squad Source, Squad Target)
        {
            if (!Active)
                return;

            // Only hits on this player's own side get a reaction.
            if (Target.CombatSide == CombatSide)
            {
                foreach (EnemyArmy army in EnemyArmyList)
                {
                    // Armies whose PlayerEncounteredTimer is still above zero are skipped. The
                    // first eligible army that owns Target resets the timer to 90 and reacts to
                    // Source.
                    if (army.PlayerEncounteredTimer <= 0)
                    {
                        if (army.SquadList.Contains(Target))
                        {
                            army.PlayerEncounteredTimer = 90;
                            army.BeenHit(Source);
                            break;	//Only need to protect one
                        }
                    }
                }
            }
        }

        public void LocalCombat()
        {
        }

        public void InitPathfinding()
        {
            MapManager mapman = World.Instance.Map;
            G = new Graph();

            // For example, a map 505 units wide gives (int)50.5 + 1 = 51 cells, matching the 51
            // sample offsets 0, 10, ..., 500.
            PathfindingMapSize.X = (int)(mapman.ActualMapSize.X / PathfindingTileSize) + 1;
            PathfindingMapSize.Y = (int)(mapman.ActualMapSize.Y / PathfindingTileSize) + 1;

            N = new Node[(int)PathfindingMapSize.X, (int)PathfindingMapSize.Y];

            float offsetX = 0, offsetY = 0;
            int column = 0, row = 0;
            // Rows step along world Z and columns along X from the map's corner; world Z is offset
            // by ActualMapPosition.Y.
            for ( offsetY = 0; offsetY < mapman.ActualMapSize.Y; offsetY += PathfindingTileSize )
            {
                for ( offsetX = 0; offsetX < mapman.ActualMapSize.X; offsetX += PathfindingTileSize )
                {
                    Vector3 pos = new Vector3(offsetX + mapman.ActualMapPosition.X, 0, offsetY + mapman.ActualMapPosition.Y);

                    //We only add nodes that have all clear surroundings.
                    bool Make = true;
                    // A node is made only if its centre and the four points half a tile away along
                    // X and Z are all free of 'D' and 'M' tiles.
                    char tile = mapman.GetMapTile(pos);
                    if ((tile == 'D') || (tile == 'M')) Make = false;
                    char tilen = mapman.GetMapTile(pos - Vector3.UnitZ * PathfindingTileSize * .5f);
                    if ((tilen == 'D') || (tilen == 'M')) Make = false;
                    char tiles = mapman.GetMapTile(pos + Vector3.UnitZ * PathfindingTileSize * .5f);
                    if ((tiles == 'D') || (tiles == 'M')) Make = false;
                    char tilew = mapman.GetMapTile(pos + Vector3.UnitX * PathfindingTileSize * .5f);
                    if ((tilew == 'D') || (tilew == 'M')) Make = false;
                    char tilee = mapman.GetMapTile(pos - Vector3.UnitX * PathfindingTileSize * .5f);
                    if ((tilee == 'D') || (tilee == 'M')) Make = false;

                    if (Make)
                    {
                        N[column, row] = G.AddNode(pos.X, pos.Y, pos.Z);
                    }
                    column++;
                }
                // Column resets at each new row so that N stays indexed [X, Z].
                column = 0;
                row++;
            }

            // The loops skip the outermost rows and columns so the ±1 neighbour indices stay
            // inside N. Border nodes get no arcs of their own, but inner nodes still link to them,
            // so those arcs are one-way.
            for (int x = 1; x < PathfindingMapSize.Y - 1; x++)
            {
                for (int y = 1; y < PathfindingMapSize.X - 1; y++)
                {
                    if (N[y,x] != null)
                    {
                        // Each arc is added in one direction only; the reverse arc is added on the
                        // neighbour's own turn, so links between interior nodes go both ways.
                        if(N[y + 1, x] != null)
                        G.AddArcWithoutCheck(N[y, x], N[y + 1, x], 1.0f);
                        if(N[y - 1, x] != null)
                        G.AddArcWithoutCheck(N[y, x], N[y - 1, x], 1.0f);

                        if(N[y, x + 1] != null)
                        G.AddArcWithoutCheck(N[y, x], N[y, x + 1], 1.0f);
                        if(N[y, x - 1] != null)
                        G.AddArcWithoutCheck(N[y, x], N[y, x - 1], 1.0f);

                        //diagonals
                        if (N[y + 1, x + 1] != null)
                            G.AddArcWithoutCheck(N[y, x], N[y + 1, x + 1], 1.1f);
                        // Diagonal steps cost 1.1 against 1.0 for straight steps. They are added
                        // even when both adjoining straight cells are null, so paths may cut
                        // corners.
                        if (N[y - 1, x - 1] != null)
                            G.AddArcWithoutCheck(N[y, x], N[y - 1, x - 1], 1.1f);
                        if (N[y + 1, x - 1] != null)
                            G.AddArcWithoutCheck(N[y, x], N[y + 1, x - 1], 1.1f);
                        if (N[y - 1, x + 1] != null)
                            G.AddArcWithoutCheck(N[y, x], N[y - 1, x + 1], 1.1f);
                    }
                }
            }

            // The search object is built once, after the graph is complete.
            Pathfinder = new AStar(G);
        }

        /// <summary>
        /// Returns fractional tile coordinates, with world Z mapped to Y. Nodes lie every
        /// PathfindingTileSize units from the map's corner, so 505 units from it gives 50.5.
        /// </summary>
        public Vector2 WorldToPathfinderTileCoordinates(Vector3 pos)
        {
            Vector2 ret = Vector2.Zero;

            MapManager mapman = World.Instance.Map;
            ret.X = (pos.X - mapman.ActualMapPosition.X) / PathfindingTileSize;
            ret.Y = (pos.Z - mapman.ActualMapPosition.Y) / PathfindingTileSize;

            return ret;
        }

        /// <summary>
        /// Truncates to whole cells with no bounds check, so a position off the grid throws, and a
        /// blocked cell returns null. The int cast rounds toward zero, so -0.5 maps to cell 0.
        /// </summary>
        public Node WorldToPathfinderTile(Vector3 pos)
        {
            Vector2 ret = Vector2.Zero;

            MapManager mapman = World.Instance.Map;
            ret.X = (pos.X - mapman.ActualMapPosition.X) / PathfindingTileSize;
            ret.Y = (pos.Z - mapman.ActualMapPosition.Y) / PathfindingTileSize;

            return N[(int)ret.X, (int)ret.Y];
        }

        public Node[] FindPath(Vector3 start, Vector3 end)
        {
            //Check if either start or end is off the node map, because otherwise
            //you get null references.
            char tile = World.Instance.Map.GetMapTile(start);
            // Start and end points on 'D' or 'M' tiles are rejected first; then coordinates
            // outside the grid and cells without a node. Each of these cases returns null.
            if ((tile == 'D') || (tile == 'M')) return null;
            tile = World.Instance.Map.GetMapTile(end);
            if ((tile == 'D') || (tile == 'M')) return null;

            Vector2 s = WorldToPathfinderTileCoordinates(start);
            Vector2 e = WorldToPathfinderTileCoordinates(end);
            if (!Cleanbox.Within(s, Vector2.Zero, PathfindingMapSize)) return null;
            if (!Cleanbox.Within(e, Vector2.Zero, PathfindingMapSize)) return null;

            if (N[(int)s.X, (int)s.Y] == null) return null;
            if (N[(int)e.X, (int)e.Y] == null) return null;

            // On success the pathfinder's PathByNodes is returned; TrimNodeList reads the same
            // property.
            if (Pathfinder.SearchPath(N[(int)s.X, (int)s.Y], N[(int)e.X, (int)e.Y]))
            {
                return Pathfinder.PathByNodes;
            }

            return null;
        }

        public List< Node > TrimNodeList(Node[] nodes)
        {
            //Try to trim out entire segments from the path...

            List<Node> newlist = new List<Node>(Pathfinder.PathByNodes);
                        
            // The list starts from Pathfinder.PathByNodes. Each pass cuts at most one span, so up
            // to 20 spans are removed; the loop also stops when fewer than 3 nodes remain or a
            // pass cuts nothing.
            int attemptmax = 20;
            int i = 0;
            while ( i < attemptmax )
            {
                if (newlist.Count < 3) break;

                bool didsomething = false;

                //Cycle through the list of all nodes in the path.
                for (int n0 = 0; n0 < newlist.Count; n0++)
                {
                    // Searches from the far end backwards, so the longest span that can be skipped
                    // is taken first. A true TestRay result counts as a clear segment.
                    for (int n1 = newlist.Count - 1; n1 > n0 + 1; n1--)
                    {
                        if (World.Instance.Map.TestRay(ConvertXNAVec3(newlist[n0].Position), ConvertXNAVec3(newlist[n1].Position)))
                        {
                            // Keeps n0 and n1 and drops every node between them. For example, with
                            // 5 nodes and a clear ray from 0 to 4, indices 1 to 3 go and 2 nodes
                            // remain.
                            newlist.RemoveRange(n0 + 1, n1 - n0 - 1);
                            didsomething = true;
                            break;
                        }
                    }
                    if (didsomething)
                        break;  //Have to restart the series of loops because our iterators got messed up. :-(
                }

                if (!didsomething)
                    break;

                i++;
            }

            return newlist;
        }

        public Vector3 ConvertXNAVec3(Point3D vec)
        {
            // Point3D components are narrowed to float.
            return new Vector3((float)vec.X, (float)vec.Y, (float)vec.Z);
        }

        public void FollowPath( Squad s, List< Node > nodes, Vector3 Destination )
        {
            if ( s.Movement == null )
                return;

            //Clear waypoint list.
            s.Movement.Destination = s.Position;
            // Old waypoints are cleared both locally and on the network before new ones are
            // queued; otherwise the squad would follow stale points first.
            s.Movement.WaypointList.Clear();
            NetworkHandler.SendClearWaypoints(s.GUID, s.Position);

            // Each node becomes a waypoint in path order, followed by the exact Destination. Every
            // local enqueue is matched by a network message.
            foreach (Node node in nodes)
            {
                Vector3 v = ConvertXNAVec3(node.Position);

                Trace.Assert(s.Movement != null);

                s.Movement.WaypointList.Enqueue(v);
                NetworkHandler.SendCreateWaypoint(s.GUID, v);
            }

            s.Movement.WaypointList.Enqueue(Destination);
            NetworkHandler.SendCreateWaypoint(s.GUID, Destination);
        }
    }
}
