/*
 * Scatters supply crates over the map at startup and turns each crate into a supply wagon once a
 * squad reaches it. Crate holds a crate's position and the quad that draws it. CrateSystem.Init
 * makes 250 attempts to place a crate and keeps only the spots that pass its spacing and terrain
 * checks, so fewer than 250 crates can exist. Update scans every crate against every squad on
 * every 51st update count, and collects the crates it picks up in RemovalCrateList so they are
 * removed only after the scan ends. Terminate destroys the quads of the crates still on the map.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// A supply crate lying on the map.
    /// </summary>
    public class Crate
    {
        public Vector3 Position;
        private GraphicsQuad Graphic;

        /// <summary>
        /// Init from a given Position
        /// </summary>
        /// <param name="pos">Where the crate is placed</param>
        public void Init (Vector3 pos)
        {
            Position = pos;
            Graphic = MIRELIX.Tanarec.Instance.CreateGraphicsQuad("BaseRepair");
            Graphic.Position = pos;
        }

        /// <summary>
        /// Remove it when we close down
        /// </summary>
        public void Terminate()
        {
            MIRELIX.Tanarec.Instance.DestroyGraphicsQuad(Graphic);
        }
    }

    public class CrateSystem
    {
        public List<Crate> CrateList = new List<Crate>();
        public List<Crate> RemovalCrateList = new List<Crate>();

        public void Init()
        {
            for (int x=0;x<250;x++) 
            {
                Vector3 Position = Vector3.Zero;
                // The random value is scaled by the map size and shifted back by half of it, so
                // the spot is measured from the middle of the map.
                Position.X = Cleanbox.RandomNo() * World.Instance.Map.ActualMapSize.X - World.Instance.Map.ActualMapSize.X/2;
                Position.Y = 0;
                Position.Z = Cleanbox.RandomNo() * World.Instance.Map.ActualMapSize.Y - World.Instance.Map.ActualMapSize.Y/2;
                // Blocked becomes true when the spot is within 50 of a crate or a base site, and
                // that rejects the spot.
                bool Blocked = false;
                foreach (Crate c in CrateList)
                {
                    // This only compares against crates placed on earlier attempts, so spacing
                    // holds between every pair of crates.
                    if (Cleanbox.InRange(Position, c.Position, 50))
                    {
                        Blocked = true;
                        break;
                    }
                }

                foreach (BaseSite site in World.Instance.BaseSiteList)
                {
                    if (Cleanbox.InRange(Position, site.Position, 50))
                    {
                        Blocked = true;
                        break;
                    }
                }

                // A spot is kept only if its own tile and the four tiles 10 units away along X and
                // Z all read ' '.
                if (Blocked == true)
                {
                }
                else if (Blocked == false
                && World.Instance.Map.GetMapTile(Position) == ' '
                && World.Instance.Map.GetMapTile(Position - Vector3.UnitX*10) == ' '
                && World.Instance.Map.GetMapTile(Position + Vector3.UnitX*10) == ' '
                && World.Instance.Map.GetMapTile(Position - Vector3.UnitZ*10) == ' '
                && World.Instance.Map.GetMapTile(Position + Vector3.UnitZ*10) == ' ')
                {
                    Crate newcrate = new Crate();
                    newcrate.Init(Position);
                    CrateList.Add(newcrate);
                }
            }
        }

        public void Update()
        {
            // Pickups are checked only when UpdateCount is a multiple of 51, for example 0, 51 and
            // 102.
            if (Tanarec.Instance.UpdateCount % 51 != 0)
            {
                return;
            }

            foreach (Crate c in CrateList)
            {
                foreach (Squad s in World.Instance.SquadList)
                {
                    if (Cleanbox.InRange(s.Position, c.Position, 15))
                    {
                        // The wagon appears at the crate with the side and allegiance of the squad
                        // that reached it, and carries 100 supply.
                        Wagon newwagon = (Wagon)World.Instance.CreateSquad((int)SquadTypes.SQUAD_Wagon, (int)SquadGenres.SQUAD_Wagon, c.Position, s.CombatSide, s.Allegiance);
                        newwagon.Supply = 100;
                        if (s.Movement != null)
                        {
                            // Clearing the waypoints and setting the destination to the squad's
                            // own position stops the squad where it stands.
                            s.Movement.WaypointList.Clear();
                            s.Movement.Destination = s.Position;
                        }
                        RemovalCrateList.Add(c);
                        // Only the first squad in range claims a crate, so each crate yields one
                        // wagon and enters the removal list once.
                        break;
                    }
                }
            }

            // Removal waits until the scan ends because changing CrateList inside its own foreach
            // makes the enumerator throw.
            if (RemovalCrateList.Count > 0)
            {
                foreach (Crate c in RemovalCrateList)
                {
                    c.Terminate();
                    CrateList.Remove(c);
                }
                RemovalCrateList.Clear();
            }
        }

        public void Terminate()
        {
            foreach (Crate c in CrateList)
            {
                c.Terminate();
            }
            CrateList.Clear();
        }
    }
}
