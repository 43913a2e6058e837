using System.Collections;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using TSM = Tekla.Structures.Model;

namespace pelnovel
{
    /// <summary>
    /// A temporary work plane. <see cref="Begin"/> makes a coordinate system, given in the coordinates
    /// of the current work plane, the model's work plane, carries the registered points into it and
    /// selects the registered model objects again so that their data are in the new plane;
    /// <see cref="End"/> restores the previous work plane, carries all registered points back and
    /// selects the objects again. Points registered while the plane is active are taken to be in its
    /// coordinates. Several planes may be nested; they end in reverse order.
    /// </summary>
    public class SetPlane
    {
        private readonly TSM.Model model;
        private readonly List<Point> points = new List<Point>();
        private readonly List<TSM.ModelObject> modelObjects = new List<TSM.ModelObject>();
        private TSM.TransformationPlane previousPlane;
        private Point origin;
        private Vector axisX;
        private Vector axisY;
        private Vector axisZ;
        private bool active;

        /// <summary>
        /// Creates a work plane of the model.
        /// </summary>
        public SetPlane(TSM.Model model)
        {
            this.model = model;
        }

        /// <summary>
        /// Registers points that are carried into the plane and back (each point once).
        /// </summary>
        public void AddPoints(params Point[] newPoints)
        {
            if (newPoints == null)
                return;

            foreach (Point point in newPoints)
            {
                if (point != null && !points.Exists(p => ReferenceEquals(p, point)))
                    points.Add(point);
            }
        }

        /// <summary>
        /// Registers the points of a list; lists inside the list are searched too.
        /// </summary>
        public void AddArrayList(ArrayList list)
        {
            if (list == null)
                return;

            foreach (object item in list)
            {
                Point point = item as Point;
                if (point != null)
                    AddPoints(point);
                else
                    AddArrayList(item as ArrayList);
            }
        }

        /// <summary>
        /// Registers model objects that are selected again when the plane begins and ends.
        /// </summary>
        public void AddModelObjects(TSM.ModelObject[] objects)
        {
            if (objects == null)
                return;

            foreach (TSM.ModelObject modelObject in objects)
            {
                if (modelObject != null && !modelObjects.Contains(modelObject))
                    modelObjects.Add(modelObject);
            }
        }

        /// <summary>
        /// Removes registered model objects; they are no longer selected again.
        /// </summary>
        public void RemoveModelObjects(TSM.ModelObject[] objects)
        {
            if (objects == null)
                return;

            foreach (TSM.ModelObject modelObject in objects)
                modelObjects.Remove(modelObject);
        }

        /// <summary>
        /// Makes the coordinate system the work plane; it is given in the coordinates of the current
        /// work plane, its Y axis is made perpendicular to X and Z = X x Y. Nothing happens when the
        /// axes are zero or parallel.
        /// </summary>
        /// <param name="planeOrigin">origin of the plane</param>
        /// <param name="planeAxisX">direction of the X axis</param>
        /// <param name="planeAxisY">direction in the XY plane</param>
        public void Begin(Point planeOrigin, Vector planeAxisX, Vector planeAxisY)
        {
            if (active)
                End();
            if (planeOrigin == null || planeAxisX == null || planeAxisY == null)
                return;

            Vector x = planeAxisX.GetNormal();
            Vector z = x.Cross(planeAxisY).GetNormal();
            if (z.Dot(z) < 0.5)
                return;

            origin = new Point(planeOrigin);
            axisX = x;
            axisY = z.Cross(x);
            axisZ = z;

            if (model != null)
            {
                TSM.WorkPlaneHandler handler = model.GetWorkPlaneHandler();
                previousPlane = handler.GetCurrentTransformationPlane();
                Matrix toGlobal = previousPlane.TransformationMatrixToGlobal;
                Point globalOrigin = toGlobal.Transform(origin);
                CoordinateSystem plane = new CoordinateSystem();
                plane.Origin = globalOrigin;
                plane.AxisX = new Vector(toGlobal.Transform(origin + axisX) - globalOrigin);
                plane.AxisY = new Vector(toGlobal.Transform(origin + axisY) - globalOrigin);
                handler.SetCurrentTransformationPlane(new TSM.TransformationPlane(plane));
                SelectModelObjects();
            }

            foreach (Point point in points)
            {
                Vector offset = new Vector(point - origin);
                point.X = offset.Dot(axisX);
                point.Y = offset.Dot(axisY);
                point.Z = offset.Dot(axisZ);
            }
            active = true;
        }

        /// <summary>
        /// Restores the work plane that was current at <see cref="Begin"/> and carries all registered
        /// points back into it.
        /// </summary>
        public void End()
        {
            if (!active)
                return;

            foreach (Point point in points)
            {
                double x = origin.X + point.X * axisX.X + point.Y * axisY.X + point.Z * axisZ.X;
                double y = origin.Y + point.X * axisX.Y + point.Y * axisY.Y + point.Z * axisZ.Y;
                double z = origin.Z + point.X * axisX.Z + point.Y * axisY.Z + point.Z * axisZ.Z;
                point.X = x;
                point.Y = y;
                point.Z = z;
            }

            if (model != null)
            {
                model.GetWorkPlaneHandler().SetCurrentTransformationPlane(previousPlane);
                SelectModelObjects();
            }
            active = false;
        }

        private void SelectModelObjects()
        {
            foreach (TSM.ModelObject modelObject in modelObjects)
                modelObject.Select();
        }
    }
}
