using System;

namespace VELDATIX.LightGeometry
{
    /// <summary>
    /// A point in space with double precision coordinates.
    /// </summary>
    public class Point3D
    {
        public double X, Y, Z;

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Straight-line distance between two points.
        /// </summary>
        public static double DistanceBetween(Point3D a, Point3D b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, dz = b.Z - a.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
