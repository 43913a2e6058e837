// Stand-in for the Tekla Structures Open API (Tekla Structures is not rebuilt): faces, loops and vertices of solids.
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Solid
{
    /// <summary>A plane face of a solid with one loop.</summary>
    public class Face
    {
        private readonly List<Point> vertices;

        internal Face(IEnumerable<Point> vertices)
        {
            this.vertices = vertices.ToList();
        }

        public LoopEnumerator GetLoopEnumerator()
        {
            // This stub always gives exactly one loop per face; in Tekla a face can also have
            // inner loops for holes after its outer loop.
            return new LoopEnumerator(new List<Loop> { new Loop(vertices) });
        }
    }

    /// <summary>The boundary of a face: its vertices counter-clockwise seen from outside the solid.</summary>
    public class Loop
    {
        private readonly List<Point> vertices;

        internal Loop(List<Point> vertices)
        {
            this.vertices = vertices;
        }

        public VertexEnumerator GetVertexEnumerator()
        {
            return new VertexEnumerator(vertices.Select(v => new Point(v)).ToList());
        }
    }

    public class FaceEnumerator
    {
        private readonly List<Face> items;
        private int index = -1;

        internal FaceEnumerator(List<Face> items)
        {
            this.items = items;
        }

        public Face Current
        {
            get { return index >= 0 && index < items.Count ? items[index] : null; }
        }

        public bool MoveNext()
        {
            if (index < items.Count) index++;
            return index < items.Count;
        }
    }

    public class LoopEnumerator
    {
        private readonly List<Loop> items;
        private int index = -1;

        internal LoopEnumerator(List<Loop> items)
        {
            this.items = items;
        }

        public Loop Current
        {
            get { return index >= 0 && index < items.Count ? items[index] : null; }
        }

        public bool MoveNext()
        {
            if (index < items.Count) index++;
            return index < items.Count;
        }
    }

    public class VertexEnumerator
    {
        private readonly List<Point> items;
        private int index = -1;

        internal VertexEnumerator(List<Point> items)
        {
            this.items = items;
        }

        public Point Current
        {
            get { return index >= 0 && index < items.Count ? items[index] : null; }
        }

        public bool MoveNext()
        {
            if (index < items.Count) index++;
            return index < items.Count;
        }
    }
}
