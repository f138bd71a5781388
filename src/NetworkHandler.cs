using System.IO;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// Sends each local order to the other game and repeats the other game's orders here. A packet
    /// is its PacketID and the squad's GUID, then the order's fields. GUIDs agree on both games
    /// because both build the same world from Cleanbox's fixed seed.
    /// </summary>
    public static class NetworkHandler
    {
        #region Sending
        /// <summary>
        /// Position syncs go unreliable: a lost one is replaced by the next.
        /// </summary>
        public static void SendPositionHP(int guid, Vector3 position, int life)
        {
            BinaryWriter writer = Begin(PacketID.SyncPositionHP, guid);
            Write(writer, position);
            writer.Write(life);
            Send(writer, false);
        }

        /// <summary>
        /// Type 1 orders a component and 0 a unit; index is the item's number.
        /// </summary>
        public static void SendBaseConstructionOrder(int guid, int type, int index)
        {
            BinaryWriter writer = Begin(PacketID.BaseConstructionOrder, guid);
            writer.Write(type);
            writer.Write(index);
            Send(writer, true);
        }

        public static void SendCancelConstructBase(int guid)
        {
            Send(Begin(PacketID.CancelConstructBase, guid), true);
        }

        public static void SendCancelConstruction(int guid)
        {
            Send(Begin(PacketID.CancelConstruction, guid), true);
        }

        public static void SendClearWaypoints(int guid, Vector3 position)
        {
            BinaryWriter writer = Begin(PacketID.ClearWaypoints, guid);
            Write(writer, position);
            Send(writer, true);
        }

        public static void SendConstructBase(int guid, Vector3 position)
        {
            BinaryWriter writer = Begin(PacketID.ConstructBase, guid);
            Write(writer, position);
            Send(writer, true);
        }

        public static void SendCreateWaypoint(int guid, Vector3 position)
        {
            BinaryWriter writer = Begin(PacketID.CreateWaypoint, guid);
            Write(writer, position);
            Send(writer, true);
        }

        public static void SendCreateWagon(int guid)
        {
            Send(Begin(PacketID.CreateWagon, guid), true);
        }

        public static void SendSetWagonDestination(int wagonGuid, int baseGuid)
        {
            BinaryWriter writer = Begin(PacketID.SetWagonDestination, wagonGuid);
            writer.Write(baseGuid);
            Send(writer, true);
        }

        public static void SendSquadDestroyed(int guid)
        {
            Send(Begin(PacketID.SquadDestroyed, guid), true);
        }

        private static BinaryWriter Begin(PacketID id, int guid)
        {
            BinaryWriter writer = new BinaryWriter(new MemoryStream());
            writer.Write((int)id);
            writer.Write(guid);
            return writer;
        }

        private static void Write(BinaryWriter writer, Vector3 v)
        {
            writer.Write(v.X);
            writer.Write(v.Y);
            writer.Write(v.Z);
        }

        /// <summary>
        /// With no session the plugin drops the packet.
        /// </summary>
        private static void Send(BinaryWriter writer, bool reliable)
        {
            writer.Flush();
            Tanarec.Instance.NetworkSend((MemoryStream)writer.BaseStream, reliable);
        }
        #endregion

        #region Receiving
        /// <summary>
        /// Reads one packet from the start of the stream, which may run past its end, and repeats
        /// the order the way the sending code did it locally. DummyPacket, unknown kinds and
        /// unknown GUIDs are ignored, and so is a fort or wagon order whose GUID names another
        /// kind of squad here (the two games have drifted apart).
        /// </summary>
        public static void ReceivePacket(Stream packet)
        {
            BinaryReader reader = new BinaryReader(packet);
            PacketID id = (PacketID)reader.ReadInt32();
            if (id == PacketID.DummyPacket) return;

            Squad squad = GetSquad(reader.ReadInt32());
            if (squad == null) return;

            switch (id)
            {
                case PacketID.SyncPositionHP:
                    squad.Position = Read(reader);
                    squad.Life = reader.ReadInt32();
                    break;

                case PacketID.BaseConstructionOrder:
                    int type = reader.ReadInt32();
                    if (squad is Base)
                        GetConstruction(squad).Construct(type == (int)ConstructionTypes.CONSTRUCT_Component ? ConstructionTypes.CONSTRUCT_Component : ConstructionTypes.CONSTRUCT_Unit, reader.ReadInt32());
                    break;

                case PacketID.CancelConstructBase:
                    if (squad is Wagon)
                        ((Wagon)squad).CancelConstruct();
                    break;

                case PacketID.CancelConstruction:
                    if (squad is Base)
                        GetConstruction(squad).CancelConstruct();
                    break;

                case PacketID.ClearWaypoints:
                    Vector3 position = Read(reader);
                    if (squad.Movement != null)
                    {
                        squad.Movement.Destination = position;
                        squad.Movement.WaypointList.Clear();
                        squad.Movement.ArrowWaypointList.Clear();
                    }
                    break;

                case PacketID.ConstructBase:
                    if (squad is Wagon)
                        ((Wagon)squad).Construct(Read(reader));
                    break;

                case PacketID.CreateWaypoint:
                    Vector3 waypoint = Read(reader);
                    if (squad.Movement != null)
                    {
                        squad.Movement.WaypointList.Enqueue(waypoint);
                        squad.Movement.ArrowWaypointList.AddPoint(waypoint);
                    }
                    break;

                case PacketID.CreateWagon:
                    if (squad is Base)
                        ((Resource)((Base)squad).GetBaseComponent(BaseComp.COMPONENT_Resource)).GenerateCaravan();
                    break;

                case PacketID.SetWagonDestination:
                    Squad fort = GetSquad(reader.ReadInt32());
                    if (fort is Base && squad is Wagon)
                        ((Wagon)squad).DestinationBase = fort;
                    break;

                case PacketID.SquadDestroyed:
                    // World removes it on its next update, as it does any squad with no life left.
                    squad.Life = 0;
                    break;
            }
        }

        private static Vector3 Read(BinaryReader reader)
        {
            // Arguments are evaluated left to right, so X, Y and Z are read in order.
            return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }

        /// <summary>
        /// Also looks among the squads created this update, which join SquadList only at the
        /// next World update.
        /// </summary>
        private static Squad GetSquad(int guid)
        {
            foreach (Squad squad in World.Instance.SquadList)
                if (squad.GUID == guid) return squad;
            foreach (Squad squad in World.Instance.ToBeAddedSquadList)
                if (squad.GUID == guid) return squad;
            return null;
        }

        private static Construction GetConstruction(Squad squad)
        {
            return (Construction)((Base)squad).GetBaseComponent(BaseComp.COMPONENT_Construction);
        }
        #endregion

        /// <summary>
        /// Called when a player joins the session.
        /// </summary>
        public static void GamerJoined()
        {
            PostMessage("A player has joined the battle.");
        }

        /// <summary>
        /// Called when a player leaves the session.
        /// </summary>
        public static void GamerLeft()
        {
            PostMessage("The other player has left the battle.");
        }

        private static void PostMessage(string message)
        {
            BattleGameState battle = Tanarec.Instance.CurrentGameState as BattleGameState;
            if (battle != null)
                battle.MessageListing.AddMessage(message);
        }
    }
}
