using VELDATIX.LightGeometry;

namespace VELDATIX.Cartography
{
    /// <summary>
    /// A one-way link between two nodes. Its cost is the Weight times the distance it spans.
    /// </summary>
    public class Arc
    {
        public Node StartNode;
        public Node EndNode;
        public double Weight;

        public Arc(Node start, Node end, double weight)
        {
            StartNode = start;
            EndNode = end;
            Weight = weight;
        }

        public double Cost
        {
            get { return Weight * Point3D.DistanceBetween(StartNode.Position, EndNode.Position); }
        }
    }
}
