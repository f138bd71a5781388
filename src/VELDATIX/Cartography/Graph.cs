using System.Collections.Generic;

namespace VELDATIX.Cartography
{
    /// <summary>
    /// Nodes joined by one-way arcs.
    /// </summary>
    public class Graph
    {
        public List<Node> Nodes = new List<Node>();

        public Node AddNode(double x, double y, double z)
        {
            Node node = new Node(x, y, z);
            Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Adds an arc from one node to another without looking for one already there, so calling
        /// it twice gives two arcs.
        /// </summary>
        public Arc AddArcWithoutCheck(Node from, Node to, double weight)
        {
            Arc arc = new Arc(from, to, weight);
            from.OutgoingArcs.Add(arc);
            return arc;
        }
    }
}
