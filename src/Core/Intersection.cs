using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using pelnovel;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace DrawTools.Core
{
	public static class Intersection
	{
		/// <summary>
		/// Checks the intersections of a solid relative to a
		/// three-point plane and consolidates the results into 
		/// points that surround the geometery of the solid.
		/// </summary>
		/// <param name="solid"></param>
		/// <param name="point1"></param>
		/// <param name="point2"></param>
		/// <param name="point3"></param>
		public static ICollection<Point> ConsolidatedIntersectionAllFaces(
			Solid solid, 
			Point point1, 
			Point point2, 
			Point point3)
		{
			IEnumerator enumerator = solid.IntersectAllFaces(point1, point2, point3);

			List<Point> intersectionResults = new List<Point>();
			
			while (enumerator.MoveNext())
			{
				// Each face yields an ArrayList. A result of another type becomes null here, and
				// ArrayListToPoints returns no points for it.
				var faceResults = ArrayListToPoints(enumerator.Current as ArrayList);
				intersectionResults.AddRange(faceResults);
			}

			Geo.ConvexHull(ref intersectionResults, true);

			return intersectionResults;
		}

		private static ICollection<Point> ArrayListToPoints(ArrayList arrayResults)
		{
			List<Point> results = new List<Point>();
			
			// This loop runs at most once and only guards against a null list. Both branches
			// break.
			while (arrayResults != null)
			{
				if (arrayResults.Count > 0 && arrayResults[0].GetType().Equals(typeof(ArrayList)))
				{
					// Only the first nested list is read. Elements that are not Points are
					// dropped.
					results = (arrayResults[0] as ArrayList).OfType<Point>().ToList();
					break;
				}
				
				break;
			}
			
			return results;
		}
	}
}
