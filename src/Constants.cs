/*
 * Declares three enums whose members count up from zero, so COMPONENT_Repair is 5 and
 * CONSTRUCT_Component is 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    public enum BaseComp { COMPONENT_Resource = 0, COMPONENT_Radar, COMPONENT_Turret, COMPONENT_Shield, COMPONENT_Construction, COMPONENT_Repair };

    public enum ConstructionTypes { CONSTRUCT_Unit = 0, CONSTRUCT_Component };

    public enum BillboardType { Point, OrientedSelf };
}
