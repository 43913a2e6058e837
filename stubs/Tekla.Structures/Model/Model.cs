// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): the model, its selectors and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Model
{
    /// <summary>The open model: connected when DR001_MODEL names a folder with model.xml.</summary>
    public class Model
    {
        public Model() { }

        /// <summary>
        /// Tekla instead reports whether a running Tekla Structures session can be reached.
        /// </summary>
        public bool GetConnectionStatus()
        {
            return ModelStore.Document != null;
        }

        public ModelInfo GetInfo()
        {
            return new ModelInfo(ModelStore.Folder ?? "");
        }

        public ModelObjectSelector GetModelObjectSelector()
        {
            return new ModelObjectSelector();
        }

        public WorkPlaneHandler GetWorkPlaneHandler()
        {
            return new WorkPlaneHandler();
        }

        /// <summary>The object with this id read into the current plane, or null.</summary>
        public ModelObject SelectModelObject(Identifier identifier)
        {
            return identifier == null || identifier.ID == 0 ? null : ModelXml.Select(identifier.ID);
        }
    }

    public class ModelInfo
    {
        /// <summary>The model folder (empty when not connected).</summary>
        public string ModelPath { get; internal set; }

        internal ModelInfo(string modelPath)
        {
            ModelPath = modelPath;
        }
    }

    /// <summary>Steps through model objects; each is read (into the current plane) when it is reached.</summary>
    public class ModelObjectEnumerator
    {
        private readonly List<int> ids;
        private int index = -1;

        internal ModelObjectEnumerator(IEnumerable<int> ids)
        {
            this.ids = ids.ToList();
        }

        /// <summary>Kept for the API; the stand-in always reads the objects completely.</summary>
        public bool SelectInstances { internal get; set; } = true;

        public ModelObject Current { get; private set; }

        public bool MoveNext()
        {
            while (++index < ids.Count)
            {
                ModelObject next = ModelXml.Select(ids[index]);
                if (next == null) continue;
                Current = next;
                return true;
            }
            index = ids.Count;
            Current = null;
            return false;
        }
    }

    public class ModelObjectSelector
    {
        internal ModelObjectSelector() { }

        private static readonly string[] Kinds = { "beam", "polybeam", "brep", "assembly", "component" };

        private static IEnumerable<int> Ids(IEnumerable<XElement> elements)
        {
            return elements.Where(e => Kinds.Contains(e.Name.LocalName)).Select(e => (int?)e.Attribute("id") ?? 0).Where(id => id != 0);
        }

        /// <summary>All objects of the model (parts, assemblies, components).</summary>
        public ModelObjectEnumerator GetAllObjects()
        {
            return new ModelObjectEnumerator(Ids(ModelStore.Objects()));
        }

        /// <summary>The parts whose solid touches the box (current plane), and the components with such a child.</summary>
        public ModelObjectEnumerator GetObjectsByBoundingBox(Point minPoint, Point maxPoint)
        {
            Point lo = new Point(Math.Min(minPoint.X, maxPoint.X), Math.Min(minPoint.Y, maxPoint.Y), Math.Min(minPoint.Z, maxPoint.Z));
            Point hi = new Point(Math.Max(minPoint.X, maxPoint.X), Math.Max(minPoint.Y, maxPoint.Y), Math.Max(minPoint.Z, maxPoint.Z));
            List<int> found = new List<int>();
            foreach (XElement element in ModelStore.Objects())
            {
                ModelObject obj = ModelXml.Create(element);
                if (obj is Part part && Touches(part, lo, hi)) found.Add(part.Identifier.ID);
                else if (obj is Component component
                         && component.ChildIds.Select(ModelXml.Select).OfType<Part>().Any(p => Touches(p, lo, hi)))
                    found.Add(component.Identifier.ID);
            }
            return new ModelObjectEnumerator(found);
        }

        /// <summary>The objects of a named selection filter (&lt;filters&gt; of model.xml); none for an unknown name.</summary>
        public ModelObjectEnumerator GetObjectsByFilterName(string filterName)
        {
            // Filters come from model.xml, with names matched case-insensitively; Tekla uses the
            // selection filter files saved with the model.
            return new ModelObjectEnumerator(ModelStore.FilterIds(filterName) ?? new List<int>());
        }

        private static bool Touches(Part part, Point lo, Point hi)
        {
            Solid solid = part.GetSolid();
            if (solid.Boxes.Count == 0) return false;
            Point min = solid.MinimumPoint, max = solid.MaximumPoint;
            const double tol = 1e-6;
            return min.X <= hi.X + tol && max.X >= lo.X - tol
                && min.Y <= hi.Y + tol && max.Y >= lo.Y - tol
                && min.Z <= hi.Z + tol && max.Z >= lo.Z - tol;
        }
    }

    /// <summary>Host events; TeklaStructuresExit is raised (on a worker thread) when model.xml of the model disappears.</summary>
    public class Events
    {
        public delegate void TeklaStructuresExitDelegate();

        public event TeklaStructuresExitDelegate TeklaStructuresExit;

        private readonly object sync = new object();
        private Timer timer;
        private string modelFile;

        public Events() { }

        public void Register()
        {
            lock (sync)
            {
                StopTimer();
                string folder = ModelStore.Folder;
                if (folder == null) return;
                modelFile = Path.Combine(folder, "model.xml");
                timer = new Timer(Poll, null, 200, 200);
            }
        }

        public void UnRegister()
        {
            lock (sync) StopTimer();
        }

        private void StopTimer()
        {
            timer?.Dispose();
            timer = null;
        }

        private void Poll(object state)
        {
            lock (sync)
            {
                if (timer == null || File.Exists(modelFile)) return;
                StopTimer();
            }
            TeklaStructuresExit?.Invoke();
        }
    }
}
