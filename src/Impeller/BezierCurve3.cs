/*
 * Evaluates a Bezier curve of any degree in Bernstein form: each control point is weighted by a
 * binomial coefficient times powers of t and 1 - t, and the weighted points are summed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Impeller
{
    public struct BezierCurve3
    {
        private readonly Vector3[] points;

        public BezierCurve3(params Vector3[] points)
        {
            this.points = points;
        }

        public BezierCurve3(IEnumerable<Vector3> points)
        {
            this.points = points.ToArray();
        }

        /// <summary>
        /// A default-constructed struct holds no points array, so this instance form needs one of
        /// the constructors.
        /// </summary>
        public Vector3 CalculatePoint(double t)
        {
            return CalculatePoint(points, t);
        }

        public static Vector3 CalculatePoint(IList<Vector3> points, double t)
        {            
            // With three points and t = 0.5 the weights are 1·0.25, 2·0.25 and 1·0.25, which is
            // 0.25, 0.5 and 0.25. At t = 0 only the first point counts. An empty list returns the
            // zero vector.
            var point = new Vector3();

            var oneMinusT = 1 - t;
            int index = 0;
            foreach (var item in points) {
                // The degree is points.Count - 1, so the binomial coefficient is limited by the
                // factorial range in Utility.
                var contribution = Utility.BinomialCoefficient(points.Count - 1, index) * (float)(Math.Pow(t, index) * Math.Pow(oneMinusT, points.Count - 1 - index));
                point.x += contribution * item.x;
                point.y += contribution * item.y;
                point.z += contribution * item.z;
                index++;
            }

            return point;
        }
    }
}
