/*
 * Tracks the friendly squad being dragged and a group of squads selected with it, and turns a
 * mouse drag into waypoints. BeginSquadDrag picks the nearest movable squad under the cursor and
 * clears its path and the group's paths, both locally and over the network. After that, Update
 * lays a waypoint each time the cursor's world point moves far enough from the last one. Each
 * group member gets a matching waypoint, offset from the leader and drawn toward it. A blocked
 * tile ends the drag for the leader and drops any member whose target lands on one.
 * RemoveFromSelection takes a squad out of both the leader slot and the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    public class SquadSelection
    {
        /// <summary>
        /// Null means no drag is active, and Update then does nothing until BeginSquadDrag sets a
        /// squad.
        /// </summary>
        public Squad SelectedSquad = null;                      //This is the squad closest to the mouse, as if you clicked it
        public LinkedList<Squad> MultipleSelectedSquads =
            new LinkedList<Squad>();                            //This is a list of multiple squads that are selected simultaneously

        private const float dragpointseparationdistance = 2f;   //Minimum distance between two dragged waypoints
        /// <summary>
        /// BeginSquadDrag seeds this with the cursor's world point, and it only advances when a
        /// waypoint is accepted.
        /// </summary>
        public Vector3 LastDragPoint;                           //The last waypoint laid down while dragging

        public void Init()
        {
            SelectedSquad = null;
            MultipleSelectedSquads.Clear();
            LastDragPoint = Vector3.Zero;
        }

        public void Update(Vector2 MousePos)
        {
            if (SelectedSquad != null)
            {
                //UPDATE WHERE THE BUGGERS ARE GOING TO GO WHEN THEY GO THERE
                Vector3 worldspacedestination = Tanarec.Instance.ScreenToWorld(MousePos);
                // Nothing is added while the cursor stays within dragpointseparationdistance of
                // the previous point, so a still mouse lays no waypoints.
                if (!Cleanbox.InRange(worldspacedestination, LastDragPoint, dragpointseparationdistance))
                {
                    //Deep water and mountains can't be entered
                    char maptile = World.Instance.Map.GetMapTile(worldspacedestination);
                    if (!(maptile == 'D' || maptile == 'M'))
                    {
                        LastDragPoint = worldspacedestination;
                        if (SelectedSquad.Movement != null)
                        {
                            SelectedSquad.Movement.WaypointList.Enqueue(worldspacedestination);
                            SelectedSquad.Movement.ArrowWaypointList.AddPoint(worldspacedestination);
                        }

                        // The waypoint is broadcast even when the squad has no movement component
                        // to queue it locally.
                        NetworkHandler.SendCreateWaypoint(SelectedSquad.GUID, worldspacedestination);

                        ///Multiple squads
                        if (MultipleSelectedSquads.Count > 0)
                        {
                            // Separation is the leader's step from where it stands to the new
                            // waypoint. Each follower gets the same step plus a pull toward the
                            // leader's current position.
                            Vector3 Separation = worldspacedestination - SelectedSquad.Position;
                            LinkedList<Squad> Garbage = new LinkedList<Squad>();

                            //Go through each to make sure we can get there
                            foreach (Squad squad in MultipleSelectedSquads)
                            {
                                if (squad == SelectedSquad)
                                {
                                    //Ignore!
                                }
                                else
                                {
                                    Vector3 MoveSeparation = SelectedSquad.Position - squad.Position;
                                    float separationdist = MoveSeparation.Length();
                                    // The pull is capped at 3 units per waypoint now queued on the
                                    // leader, including the one just added. With 4 queued, a
                                    // follower 20 units from the leader is pulled 12 units. A
                                    // follower 8 units away is pulled the full 8, and its target
                                    // works out to exactly the leader's new waypoint. If the
                                    // leader has no movement component, the cap is 0 and followers
                                    // keep their offset. The division only runs when the distance
                                    // exceeds the cap, so it is never by zero.
                                    float separationconstraint = (SelectedSquad.Movement != null ? SelectedSquad.Movement.WaypointList.Count : 0) * 3;  //Max distances

                                    if (separationconstraint < separationdist)
                                    {
                                        MoveSeparation = (MoveSeparation / separationdist * separationconstraint);
                                    }

                                    Vector3 placetogo = squad.Position + Separation + MoveSeparation;
                                    char placetile = World.Instance.Map.GetMapTile(placetogo);

                                    if (!(placetile == 'D' || placetile == 'M'))
                                    {
                                        if (squad.Movement != null)
                                        {
                                            squad.Movement.WaypointList.Enqueue(placetogo);
                                            squad.Movement.ArrowWaypointList.AddPoint(placetogo);
                                        }
                                        NetworkHandler.SendCreateWaypoint(squad.GUID, squad.Position + Separation + MoveSeparation);
                                    }
                                    else
                                    {
                                        // Blocked followers are collected here and removed after
                                        // the loop, because changing a LinkedList while foreach
                                        // walks it throws.
                                        Garbage.AddLast(squad);
                                    }
                                }
                            }

                            //If we can't make it to the goalpost because you're swimming, remove from the multi select list
                            foreach (Squad squad in Garbage)
                            {
                                MultipleSelectedSquads.Remove(squad);
                            }
                            Garbage.Clear();
                        }
                    }
                    else
                    {
                        // A blocked target for the leader ends the drag; the group list is kept.
                        SelectedSquad = null;
                    }

                    //Reset our squad if it goes on too much on this really choppy movement path
                    if (SelectedSquad != null)
                    {
                        if (SelectedSquad.Movement != null)
                        {
                            // A path longer than 1000 arrow points ends the drag, and the
                            // waypoints already queued stay in place.
                            if (SelectedSquad.Movement.ArrowWaypointList.wayPoints.Count > 1000)
                            {
                                //We're going to lose you
                                SelectedSquad = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a squad is now selected, and false after clearing the group otherwise.
        /// </summary>
        public bool BeginSquadDrag(Vector2 MousePos)
        {
            LastDragPoint = Tanarec.Instance.ScreenToWorld(MousePos);
            Vector3 mouseworldpos = LastDragPoint;

            /// Find the closest squad to the mouse pos
            float curdistance = 64;
            Squad closestsquad = null;
            foreach (Squad squad in World.Instance.SquadList)
            {
                //Don't let them move enemy squads around
                if (squad.CombatSide == Global.ENEMY)
                {
                    //Continue
                }
                else if (squad.SquadGenre == SquadGenres.SQUAD_Base)
                {
                    //Continue
                }
                else
                {
                    // The distance is squared, so the starting limit of 64 only accepts squads
                    // within 8 world units of the cursor. Enemy squads and bases are never picked,
                    // and the closest remaining squad wins.
                    float dist = Cleanbox.Dist3DSquared(mouseworldpos, squad.Position);
                    if (dist < curdistance)
                    {
                        closestsquad = squad;
                        curdistance = dist;
                    }
                }
            }

            /// Get generic information about this squad for starters
            if (closestsquad != null)
            {
                SelectedSquad = closestsquad;
                if (SelectedSquad.Movement != null)
                {
                    // Resetting Destination and both queues makes the squad hold position until
                    // the drag lays new waypoints.
                    SelectedSquad.Movement.Destination = SelectedSquad.Position;
                    SelectedSquad.Movement.WaypointList.Clear();
                    SelectedSquad.Movement.ArrowWaypointList.Clear();
                }

                NetworkHandler.SendClearWaypoints(SelectedSquad.GUID, SelectedSquad.Position);
            }

            /// Check if we're in the middle of a multiple selection routine
            if (SelectedSquad != null)
            {
                // Grabbing a squad that is already in the group keeps the group, so all its
                // members follow. Grabbing any other squad discards the group.
                if (MultipleSelectedSquads.Contains(SelectedSquad))
                {
                    //Keep selection
                }
                else
                {
                    MultipleSelectedSquads.Clear();
                }

                foreach (Squad squad in MultipleSelectedSquads)
                {
                    if (MultipleSelectedSquads.Count > 0)
                    {
                        if (squad.Movement != null)
                        {
                            //Select how they we will stop moving when we deselect
                            squad.Movement.Destination = squad.Position;
                            squad.Movement.WaypointList.Clear();
                            squad.Movement.ArrowWaypointList.Clear();

                            // Only followers that have a movement component are broadcast as
                            // cleared, while the leader's clear is sent regardless.
                            NetworkHandler.SendClearWaypoints(squad.GUID, squad.Position);
                        }
                    }
                }

                return true;
            }
            else
            {
                // Reached only when no squad was picked now and none was still held in
                // SelectedSquad.
                MultipleSelectedSquads.Clear();
                return false;
            }
        }

        public void RemoveFromSelection(Squad squad)
        {
            foreach (Squad listedsquad in MultipleSelectedSquads)
            {
                if (listedsquad == squad)
                {
                    // The break right after Remove stops the enumeration before it would continue
                    // over the changed list.
                    MultipleSelectedSquads.Remove(listedsquad);
                    break;
                }
            }
            if (SelectedSquad == squad)
            {
                SelectedSquad = null;
            }
        }

        /// <summary>
        /// Turns the selection marker on for every grouped squad and leaves both the group and
        /// SelectedSquad unchanged.
        /// </summary>
        public void Reset()
        {
            foreach (Squad s in MultipleSelectedSquads)
            {
                if (s.selectednode != null) s.selectednode.Visible = true;
            }
        }
    }
}
