using Tekla.Structures.Geometry3d;
using TSM = Tekla.Structures.Model;

namespace pelnovel.Solid
{
    /// <summary>
    /// The box around the solids of a component's parts (parts of sub-components included).
    /// </summary>
    public class ComponentSolid
    {
        /// <summary>
        /// Computes the box of the component's parts in the current work plane.
        /// </summary>
        public ComponentSolid(TSM.Model model, TSM.Component component)
        {
            if (model != null && component != null)
                AddChildren(component);
        }

        /// <summary>
        /// Gets the minimum corner of the box; null when the component has no parts.
        /// </summary>
        public Point MinimumPoint { get; private set; }

        /// <summary>
        /// Gets the maximum corner of the box; null when the component has no parts.
        /// </summary>
        public Point MaximumPoint { get; private set; }

        private void AddChildren(TSM.Component component)
        {
            TSM.ModelObjectEnumerator children = component.GetChildren();
            while (children.MoveNext())
            {
                TSM.Part part = children.Current as TSM.Part;
                if (part != null)
                {
                    TSM.Solid solid = part.GetSolid();
                    if (solid != null)
                    {
                        Add(solid.MinimumPoint);
                        Add(solid.MaximumPoint);
                    }
                }

                TSM.Component subComponent = children.Current as TSM.Component;
                if (subComponent != null)
                    AddChildren(subComponent);
            }
        }

        private void Add(Point point)
        {
            if (point == null)
                return;

            if (MinimumPoint == null)
            {
                MinimumPoint = new Point(point);
                MaximumPoint = new Point(point);
                return;
            }

            MinimumPoint.X = System.Math.Min(MinimumPoint.X, point.X);
            MinimumPoint.Y = System.Math.Min(MinimumPoint.Y, point.Y);
            MinimumPoint.Z = System.Math.Min(MinimumPoint.Z, point.Z);
            MaximumPoint.X = System.Math.Max(MaximumPoint.X, point.X);
            MaximumPoint.Y = System.Math.Max(MaximumPoint.Y, point.Y);
            MaximumPoint.Z = System.Math.Max(MaximumPoint.Z, point.Z);
        }
    }
}
