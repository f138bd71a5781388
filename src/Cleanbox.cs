using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// Static math helpers shared by the game; all angles here are in radians.
    /// </summary>
    public static class Cleanbox
    {
        /// <summary>
        /// A fixed seed makes every run draw the same sequence, so RandomNo and RandomOffset2D
        /// repeat from run to run. All callers share this one generator.
        /// </summary>
        static Random RandomNumberGenerator = new Random(5);

        /// <summary>
        /// Range is [0, 1): zero can come back, one never does.
        /// </summary>
        public static float RandomNo() { return (float)RandomNumberGenerator.NextDouble(); }

        /// <summary>
        /// Returns a Vector3 that is offset along the x and z axis, by  a number between 
        /// minus spraysize and spraysize.
        /// NOTE: returns vector3.Zero if 0 is input.
        /// </summary>
        public static Vector3 RandomOffset2D(float spraysize)
        {
            // Returns before drawing from the generator, so a zero spray leaves the shared random
            // sequence where it was.
            if (spraysize == 0)
            {
                return Vector3.Zero;
            }
            // X and Z each fall in [-spraysize, spraysize) and Y stays 0. Example: spraysize 10
            // and a draw of 0.75 give (0.75*2-1)*10 = 5.
            return new Vector3(
                (((float)RandomNumberGenerator.NextDouble() * 2) - 1) * spraysize,
                0,
                (((float)RandomNumberGenerator.NextDouble() * 2) - 1) * spraysize);
        }

        /// <summary>
        /// A helper to get the squared distance between two three dimensional points
        /// </summary>
        /// <param name="a">A Vector3 </param>
        /// <param name="b">A Vector3</param>
        /// <returns>A float like 62.15236</returns>
        public static float Dist3DSquared(Vector3 a, Vector3 b)
        {
            // Squared so callers can skip the square root; compare it against a squared range.
            return (a - b).LengthSquared();
        }

        /// <summary>
        /// Helper to check if a point is within a certain distance to another one
        /// </summary>
        public static bool InRange(Vector3 a, Vector3 b, float range)
        {
            float distsquared = Cleanbox.Dist3DSquared(a, b);

            // Strict comparison: a point exactly at range counts as out. Squaring makes a negative
            // range act like its absolute value.
            return distsquared < (range * range);
        }

        /// <summary>
        /// A helper to get the squared distance between two two dimensional points
        /// </summary>
        /// <param name="a">A Vector2 </param>
        /// <param name="b">A Vector2</param>
        /// <returns>A float like 62.15236</returns>
        public static float Dist2DSquared(Vector2 a, Vector2 b)
        {
            return (((a.X - b.X) * (a.X - b.X)) + ((a.Y - b.Y) * (a.Y - b.Y)));
        }

        /// <summary>
        /// Helper to check if a point is within a certain distance to another one
        /// </summary>
        public static bool InRange(Vector2 a, Vector2 b, float range)
        {
            float distsquared = Cleanbox.Dist2DSquared(a, b);

            return distsquared < (range * range);
        }

        /// <summary>
        /// A helper that returns true if a 2d point is in a particular rectangle
        /// </summary>
        public static bool Within(Vector2 testpoint, Vector2 topleft, Vector2 bottomright)
        {
            //this is an if chain, similar to p.boundary, but that wont throw exceptions
            if (testpoint.X < topleft.X)                return false;
            // Edges count as inside. Expects topleft to hold the smaller X and Y; with the corners
            // swapped every point fails.
            if (testpoint.X > bottomright.X)    return false;
            if (testpoint.Y < topleft.Y)              return false;
            if (testpoint.Y > bottomright.Y)   return false;
            return true;
        }

        /// <summary>
        /// Same inclusive test with separate edges; left must be the smaller X and top the smaller
        /// Y.
        /// </summary>
        public static bool Within(float testpointx, float testpointy, float left, float top, float right, float bottom)
        {
            //this is an if chain, similar to p.boundary, but that wont throw exceptions
            if (testpointx < left) return false;
            if (testpointx > right) return false;
            if (testpointy < top) return false;
            if (testpointy > bottom) return false;
            return true;
        }


        /// <summary>
        /// Convienience function to get the angle in radians from pos2, to pos1
        /// where y is ignored
        /// </summary>
        /// <returns>The angle from pos2, to pos1</returns>
        public static float AngFromPoint(Vector3 pos1, Vector3 pos2)
        {
            // Works in the X-Z ground plane, so a difference in height never changes the angle.
            return Cleanbox.AngFrom(pos1.X, pos1.Z, pos2.X, pos2.Z);
        }

        /// <summary>
        /// Returns the angle in radians from the second point to the first, between 0 and two pi.
        /// </summary>
        /// <param name="x1">X position of first point</param>
        /// <param name="y1">Y position of first point</param>
        /// <param name="x2">X position of second point</param>
        /// <param name="y2">Y position of second point</param>
        /// <returns>The angle from the second point to the first</returns>
        public static float AngFrom(float x1, float y1, float x2, float y2)
        {
            // The net result equals Atan2(-xdiff, -ydiff) brought into (0, 2π]. With the second
            // point at the origin, a first point at (0, 1) gives π, (1, 0) gives 1.5π, (-1, 0)
            // gives 0.5π, and (0, -1) gives exactly 2π rather than 0.
            float xdiff = x1 - x2;
            float ydiff = y1 - y2;
            float angle;
            // Handled apart so Atan never divides by zero; two equal points end up here and give
            // 1.5π.
            if (ydiff == 0)
            {
                if (xdiff < 0)
                {
                    angle = ((float)Math.PI * 1.5f);
                }
                else
                {
                    angle = ((float)Math.PI * 0.5f);
                }
            }
            else
            {
                angle = (float)Math.Atan(xdiff / ydiff) + ((float)Math.PI);

                if (ydiff > 0)
                {
                    angle += (float)Math.PI;
                }
            }
            angle += MathHelper.Pi;

            if (angle > MathHelper.TwoPi)
            {
                angle -= MathHelper.TwoPi;
            }
            if (angle < 0)
            {
                angle += MathHelper.TwoPi;
            }



            return angle;
        }

        //similar to turnangle
        public static float AngDist(float CurrentAngle, float TargetAngle)
        {
            // One correction per input, so angles are expected within one turn of [0, 2π]. The
            // result is the shorter way round, in [0, π]: 0.1 and 6.2 give about 0.18, not 6.1.
            if (CurrentAngle > MathHelper.TwoPi) CurrentAngle -= MathHelper.TwoPi;
            if (CurrentAngle < 0) CurrentAngle += MathHelper.TwoPi;
            if (TargetAngle > MathHelper.TwoPi) TargetAngle -= MathHelper.TwoPi;
            if (TargetAngle < 0) TargetAngle += MathHelper.TwoPi;

            float a = Math.Abs(CurrentAngle - TargetAngle);
            float b = Math.Abs(MathHelper.TwoPi - a);
            if (a < b) return a; else return b;
        }

        /// <summary>
        /// Returns what the new angle should be, if an entity turned towards a particular angle.
        /// </summary>
        /// <param name="CurrentAngle">Where the current angle is</param>
        /// <param name="TargetAngle">The angle that the entity wishes to face.</param>
        /// <param name="TurnSpeed">How many radians does the entity turn at a time</param>
        public static float TurnAngle(float CurrentAngle, float TargetAngle, float TurnSpeed)
        {
            //This puts specific degrees in line with each other. So that 5.6, 6.2, and 0.66, make sense with each other, as example.
            if (CurrentAngle > MathHelper.TwoPi) CurrentAngle -= MathHelper.TwoPi;
            if (CurrentAngle < 0) CurrentAngle += MathHelper.TwoPi;
            if (TargetAngle > MathHelper.TwoPi) TargetAngle -= MathHelper.TwoPi;
            if (TargetAngle < 0) TargetAngle += MathHelper.TwoPi;

            //this is how far away the two angles are
            float diff = TargetAngle - CurrentAngle;

            //if we are really close, just return the target angle
            if (Math.Abs(diff) < TurnSpeed)
            {
                // Within one step the target is returned exactly, so the angle settles on it
                // instead of stepping past it back and forth.
                return TargetAngle;
            }

            //if we havent reached exactly the turnspeed, we have to decide which way to face
            if (diff < 0)
            {
                // Turning down is taken only when that arc is under π. Example: current 6.2,
                // target 0.1 gives diff -6.1, so the turn goes up through 2π instead. The returned
                // angle is not wrapped and can leave [0, 2π]; the next call's correction brings it
                // back.
                if (Math.Abs(diff) < MathHelper.TwoPi - (Math.Abs(diff)))
                {
                    return (CurrentAngle - TurnSpeed);
                }
                else
                {
                    return (CurrentAngle + TurnSpeed);
                }
            }
            else
            {
                if (Math.Abs(diff) < MathHelper.TwoPi - (Math.Abs(diff)))
                {
                    return (CurrentAngle + TurnSpeed);
                }
                else
                {
                    return (CurrentAngle - TurnSpeed);
                }
            }
        }

        /// <summary>
        /// Returns true if a position(pos), is within a polygon defined by corners(p).
        /// Returns false if fewer than three corners are given.
        /// </summary>
        public static bool PointInPoly(Vector2 pos, LinkedList<Vector2> p)
        {
            if (p.Count < 3) return false;

            float pos_x = pos.X;
            float pos_y = pos.Y;

            int crossings = 0;

            // Starting from the last corner closes the polygon with the edge from the last corner
            // back to the first.
            float j_x = p.Last.Value.X;
            float j_y = p.Last.Value.Y;
            foreach (Vector2 v in p)
            {
                float i_x = v.X;
                float i_y = v.Y;

                // Even-odd ray cast toward +X. The half-open Y test counts a vertex at the ray's
                // height only once and never matches a horizontal edge, so the division by j_y -
                // i_y only runs when it is non-zero.
                if ((((i_y <= pos_y) && (pos_y < j_y))
                    || ((j_y <= pos_y) && (pos_y < i_y)))
                    && (pos_x < (j_x - i_x) * (pos_y - i_y) / (j_y - i_y) + i_x))
                {
                    crossings += 1;
                }

                j_x = i_x;
                j_y = i_y;

            }

            // An odd number of crossings means inside; a point lying exactly on an edge may fall
            // either way.
            return (crossings % 2 == 1);
        }
    }
}
