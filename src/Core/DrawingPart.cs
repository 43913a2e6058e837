/*
 * Works out and caches a reference line for a model part, giving dimensioning code an axis to
 * measure along. A Beam gives the line between its start and end points. A Brep gives a line found
 * by inserting a temporary copy of the part with the opposite depth, reading its reference and
 * center lines, and deleting the copy again. Other part types, and Brep attempts that fail, leave
 * the line null.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Solid;
using Point = Tekla.Structures.Geometry3d.Point;
using Line = Tekla.Structures.Geometry3d.Line;
using DrawTools.Core;


namespace DrawTools.Core
{
    /// <summary>
    /// This class handles information about dimension marks for certain model objects
    /// </summary>
    public class DrawingPart
    {
        // Private variables
        private LineSegment 
            objectReferenceLine = null; // Drawing part reference line
        
        //
        // Public variables here
        public Tekla.Structures.Identifier DrawingId;
        
        //
        // Below are values that needed in dimensioning, and thus should not be set in every instance of the class, but inside the program
        public bool isConcrete;
        /// <summary>
        /// This is the part the reference line is built from; it must be set before
        /// ObjectReferenceLine is first read.
        /// </summary>
        public Part modelP;
        public ModelObject modelPart;

        /// <summary>
        /// The line is built on first read and then kept. Only a non-null result is cached, so an
        /// unsupported type or a failed Brep run is recomputed on every read, and each Brep retry
        /// inserts a new temporary part.
        /// </summary>
        public LineSegment ObjectReferenceLine
        {
            get
            {
                // Generate the reference line in the part axis
                if (objectReferenceLine == null)
                {
                    switch (modelP)
                    {
                        // The type checks match only objects whose runtime type is exactly Beam or
                        // Brep, so derived types fall through and get no line.
                        case Beam c1 when modelP.GetType().Equals(typeof(Beam)):
                            // Handling beam objects here
                            Beam b1 = modelP as Beam;
                            objectReferenceLine = new LineSegment(b1.StartPoint, b1.EndPoint);
                            break;
                        case Brep b2 when modelP.GetType().Equals(typeof(Brep)):

                            // Handling brep objects here
                            Brep brep = modelP as Brep;
                            ArrayList centerLine = new ArrayList();
                            ArrayList referenceLine = brep.GetCenterLine(false);
                            Point reference = null;
                            Point center = null;

                            // The copy keeps the same points and part data but flips the depth:
                            // BEHIND becomes FRONT, and any other depth becomes BEHIND.
                            Brep newPart = new Brep(brep.StartPoint, brep.EndPoint);
                            pelnovel.Model.CopyPartData(newPart, brep);

                            if (brep.Position.Depth == Position.DepthEnum.BEHIND)
                            {
                                newPart.Position.Depth = Position.DepthEnum.FRONT;
                            }
                            else
                            {
                                newPart.Position.Depth = Position.DepthEnum.BEHIND;
                            }

                            centerLine = null;
                            referenceLine = null;

                            // Insert must run before the two line queries; if any of the three
                            // throws, both lists stay null and the branch gives up below.
                            try
                            {
                                newPart.Insert();
                                referenceLine = newPart.GetReferenceLine(false);
                                centerLine = newPart.GetCenterLine(false);
                            }
                            catch
                            {
                            }

                            if (referenceLine == null || centerLine == null)
                            {
                                newPart.Delete();
                                break;
                            }

                            // Only the first point of each list is used; an empty list leaves
                            // center or reference null and nothing is cached.
                            if (referenceLine.Count > 0 && centerLine.Count > 0)
                            {
                                center = centerLine[0] as Point;
                                reference = referenceLine[0] as Point;
                            }

                            // Delete is called on the temporary part on both the success and the
                            // give-up path.
                            newPart.Delete();

                            if (center == null)
                                break;
                            if (reference == null)
                                break;

                            Vector v = new Vector(center - reference);
                            // The line runs from the copy's first center-line point to its first
                            // reference-line point.
                            objectReferenceLine= new LineSegment(center, reference);
                            break;
                    }
                }
                return objectReferenceLine;
            }
        }
    }
}
