/*
 * Signature for estimating the cost from one Node to a target Node, returned as a double.
 */
using Microsoft.Xna.Framework;

namespace VELDATIX.Cartography
{
    public delegate double Heuristic(Node NodeToEvaluate, Node TargetNode);
}
