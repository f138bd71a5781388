using System.Collections.Generic;
using VELDATIX.LightGeometry;

namespace VELDATIX.Cartography
{
    /// <summary>
    /// A point of the graph. A node that is not Passable is never entered by a search.
    /// </summary>
    public class Node
    {
        public Point3D Position;
        public bool Passable = true;

        /// <summary>
        /// Arcs that start at this node.
        /// </summary>
        public List<Arc> OutgoingArcs = new List<Arc>();

        public Node(double x, double y, double z)
        {
            Position = new Point3D(x, y, z);
        }
    }
}
