using System.Collections.Generic;
using VELDATIX.LightGeometry;

namespace VELDATIX.Cartography
{
    /// <summary>
    /// A* search over a graph's passable nodes, expanding the open node with the lowest cost so
    /// far plus Heuristic first.
    /// </summary>
    public class AStar
    {
        public Graph Graph;

        /// <summary>
        /// Straight-line distance to the target unless another estimate is set.
        /// </summary>
        public Heuristic Heuristic = EuclideanHeuristic;

        private Node[] path;

        public AStar(Graph graph)
        {
            Graph = graph;
        }

        public static double EuclideanHeuristic(Node NodeToEvaluate, Node TargetNode)
        {
            return Point3D.DistanceBetween(NodeToEvaluate.Position, TargetNode.Position);
        }

        /// <summary>
        /// Nodes of the last path found, start to end; null after a failed search.
        /// </summary>
        public Node[] PathByNodes
        {
            get { return path; }
        }

        /// <summary>
        /// Returns whether a path from start to end exists through passable nodes.
        /// </summary>
        public bool SearchPath(Node start, Node end)
        {
            path = null;
            if (!start.Passable || !end.Passable) return false;

            Dictionary<Node, double> costSoFar = new Dictionary<Node, double>();
            Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>();
            HashSet<Node> closed = new HashSet<Node>();
            PriorityQueue<Node, double> open = new PriorityQueue<Node, double>();

            costSoFar[start] = 0;
            open.Enqueue(start, Heuristic(start, end));
            while (open.Count > 0)
            {
                Node node = open.Dequeue();
                // A node can sit in the queue more than once; only its cheapest entry counts.
                if (!closed.Add(node)) continue;

                if (node == end)
                {
                    List<Node> nodes = new List<Node>();
                    for (Node n = end; n != start; n = cameFrom[n]) nodes.Add(n);
                    nodes.Add(start);
                    nodes.Reverse();
                    path = nodes.ToArray();
                    return true;
                }

                foreach (Arc arc in node.OutgoingArcs)
                {
                    Node next = arc.EndNode;
                    if (!next.Passable || closed.Contains(next)) continue;

                    double cost = costSoFar[node] + arc.Cost;
                    double known;
                    if (costSoFar.TryGetValue(next, out known) && known <= cost) continue;

                    costSoFar[next] = cost;
                    cameFrom[next] = node;
                    open.Enqueue(next, cost + Heuristic(next, end));
                }
            }
            return false;
        }
    }
}
