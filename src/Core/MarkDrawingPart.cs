using System.Collections.Generic;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Drawing;
using pelnovel;


namespace DrawTools.Core
{
	/// <summary>
	/// Creates a mark drawing entity.
	/// </summary>
	public class MarkDrawingPart : DrawingPart
	{
		/// <summary>
		/// Gets or sets the mark instance that this part instance represents in the drawing.
		/// </summary>
		public Mark mark;
		/// <summary>
		/// Gets or sets the parent model instance that this part represents as a drawing.
		/// </summary>
		public ModelObject drawingObject;

		public List<Point> pointList = new List<Point>();

		/// <summary>
		/// Gets the reference points of a mark instance.
		/// </summary>
		/// <returns></returns>
		public static List<Point> GetMarkReferencePoints(Mark mark)
		{
			var points = new List<Point>();

			if (mark!=null)
			{
				// Placings not listed here add no reference points. Only the insertion point is
				// kept for them.
				switch (mark.Placing)
				{
					case LeaderLinePlacing leaderLinePlacing:
						points.Add(leaderLinePlacing.StartPoint);
						break;

					case AlongLinePlacing alongLinePlacing:
						points.Add(alongLinePlacing.StartPoint);
						points.Add(alongLinePlacing.EndPoint);
						break;

					case BaseLinePlacing baseLinePlacing:
						points.Add(baseLinePlacing.StartPoint);
						points.Add(baseLinePlacing.EndPoint);
						break;
				}

				// The insertion point is always appended last, after any placing points. A null
				// mark returns an empty list.
				points.Add(mark.InsertionPoint);
			}

			return points;
		}

		/// <summary>
		/// Gets and sets the starting reference point of a mark instance.
		/// </summary>
		public Point MarkStartPoint
		{
			get
			{
				if (mark!=null)
				{
					switch (mark.Placing)
					{
						case LeaderLinePlacing leaderLinePlacing:
							return leaderLinePlacing.StartPoint;

						case AlongLinePlacing alongLinePlacing:
							return alongLinePlacing.StartPoint;

						case BaseLinePlacing baseLinePlacing:
							return baseLinePlacing.StartPoint;

						case PointPlacing _:
							return mark.InsertionPoint;
					}
				}
				// Returns null when the mark is null or its placing type is not listed.
				return null;
			}
			set
			{
				if (mark!=null)
				{
					switch (mark.Placing)
					{
						// The leader-line start point is never changed here, so the assigned value
						// is ignored.
						case LeaderLinePlacing _:
							break;

						case AlongLinePlacing alongLinePlacing:
							alongLinePlacing.StartPoint = value;
							break;

						case BaseLinePlacing baseLinePlacing:
							baseLinePlacing.StartPoint = value;
							break;

						case PointPlacing _:
							// For point placing, the start and end accessors share the insertion
							// point, so setting either one moves both.
							mark.InsertionPoint = value;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets the ending reference point of a mark instance.
		/// </summary>
		public Point MarkEndPoint
		{
			get
			{
				if (mark!=null)
				{
					switch (mark.Placing)
					{
						// Leader-line placing has no end point, so it falls through and returns
						// null.
						case LeaderLinePlacing _:
							break;

						case AlongLinePlacing alongLinePlacing:
							return alongLinePlacing.EndPoint;

						case BaseLinePlacing baseLinePlacing:
							return baseLinePlacing.EndPoint;

						case PointPlacing _:
							return mark.InsertionPoint;
					}
				}
				return null;
			}
			set
			{
				if (mark!=null)
				{
					switch (mark.Placing)
					{
						case LeaderLinePlacing _:
							break;

						case AlongLinePlacing alongLinePlacing:
							alongLinePlacing.EndPoint = value;
							break;

						case BaseLinePlacing baseLinePlacing:
							baseLinePlacing.EndPoint = value;
							break;

						case PointPlacing _:
							mark.InsertionPoint = value;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Static form of the MarkStartPoint getter. Keep the placing cases of both in step.
		/// </summary>
		public static Point GetMarkStartPoint(Mark mark)
		{
			if (mark!=null)
			{
				switch (mark.Placing)
				{
					case LeaderLinePlacing leaderLinePlacing:
						return leaderLinePlacing.StartPoint;

					case AlongLinePlacing alongLinePlacing:
						return alongLinePlacing.StartPoint;

					case BaseLinePlacing baseLinePlacing:
						return baseLinePlacing.StartPoint;

					case PointPlacing _:
						return mark.InsertionPoint;
				}
			}
			return null;
		}
	}
}
