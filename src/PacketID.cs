/*
 * Kinds of network messages, numbered by declaration order, so inserting or reordering members
 * shifts every later value.
 */
namespace MIRELIX
{
    public enum PacketID
    {
        DummyPacket,

        SyncPositionHP,
        BaseConstructionOrder,

        CancelConstructBase,
        CancelConstruction,
        ClearWaypoints,
        ConstructBase,
        CreateWaypoint,
        CreateWagon,
        SetWagonDestination,
        SquadDestroyed,
    };
}
