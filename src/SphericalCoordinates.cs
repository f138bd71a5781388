/*
 * Converts between a Vector3 and spherical form, with Altitude measured down from the +Y axis and
 * Azimuth measured in the XZ plane from +X toward +Z, so that ToCartesian undoes FromCartesian.
 */
using System;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    public struct SphericalCoordinates
    {
        public float Radius;
        private float azimuth_;
        public float Altitude;

        public float Azimuth
        {
            get { return azimuth_; }
            set
            {
                azimuth_ = value;
                // The azimuth is shifted by at most one full turn, so only inputs within one turn
                // of the range end up in [0, 2π); for example, -0.5 becomes about 5.78.
                if (azimuth_ >= MathHelper.TwoPi)
                {
                    azimuth_ -= MathHelper.TwoPi;
                }
                if (azimuth_ < 0)
                {
                    azimuth_ += MathHelper.TwoPi;
                }
            }
        }

        public static SphericalCoordinates FromCartesian(Vector3 pos)
        {
            SphericalCoordinates s = new SphericalCoordinates();
            s.Radius = pos.Length();
            s.Azimuth = (float)Math.Atan2(pos.Z, pos.X);
            // A zero vector gives Radius 0 and NaN here, because 0/0 is NaN.
            s.Altitude = (float)Math.Acos(pos.Y/s.Radius);

            return s;
        }

        public static Vector3 ToCartesian(SphericalCoordinates coordinates)
        {
            // Y depends only on Altitude; Azimuth splits the horizontal part r·sin(Altitude)
            // between X and Z.
            return new Vector3
            {
                X = (float)((coordinates.Radius * Math.Cos(coordinates.Azimuth)) * Math.Sin(coordinates.Altitude)),
                Y = (float)((coordinates.Radius * Math.Cos(coordinates.Altitude))),
                Z = (float)((coordinates.Radius * Math.Sin(coordinates.Azimuth)) * Math.Sin(coordinates.Altitude))
            };
        }
    }
}
