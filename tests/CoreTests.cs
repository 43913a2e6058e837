/*
 * Checks the core services the tools share: the settings file reader and writer, the singleton
 * logger with its counters and its grouped log file, nested transformation planes that carry
 * registered points between coordinate systems, the licence check, and the ordering of dimension
 * line materials. Facts that change the thread culture, the model's work plane or the program
 * folder put them back in finally blocks. The class belongs to the shared-state collection, so its
 * facts do not run alongside other classes that use the same singletons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DrawTools.Core;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

namespace DrawTools.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so facts in these classes never
    /// touch the shared singletons at the same time.
    /// </summary>
    [Collection("DR001 shared state")]
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so each fact gets a fresh folder name; the
        /// folder exists only once something writes into it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dr001-core-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The existence check covers facts that never wrote into the folder; when it does
            // exist, it is deleted with everything in it.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsKeepTypedValuesAndFallBackToDefaults()
        {
            string fileName = Path.Combine(folder, "attributes", "standard.topviewdepth");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes 1234.5 as "1234,5", so reading 1234.5 back shows that values
            // are written and parsed independently of the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                pelnovel.Settings written = new pelnovel.Settings(fileName);
                written.Open();
                written.Write("NameOfTopView", "HTO");
                written.Write("TopViewDepthValue", 400);
                written.Write("DepthUpValue", 1234.5);
                written.Write("HideParts", true);
                // This value is neither an int nor a double, so the reads of it below must fall
                // back to their defaults.
                written.Write("NotANumber", "12,5mm");
                written.Save();

                pelnovel.Settings read = new pelnovel.Settings(fileName);
                read.Open();
                Assert.Equal("HTO", read.Read("NameOfTopView", "default"));
                // Read takes its type from the default it is given, so one key is parsed as an
                // int, a double, a bool or a string by the second argument.
                Assert.Equal(400, read.Read("TopViewDepthValue", 0));
                Assert.Equal(1234.5, read.Read("DepthUpValue", 0.0));
                Assert.True(read.Read("HideParts", false));
                Assert.Equal("default", read.Read("Missing", "default"));
                // A failed parse gives the default instead of throwing: "12,5mm" is neither 7 nor
                // 7.5, "HTO" is no bool and 1234.5 is no int, so these reads return 7, 7.5, true
                // and 3.
                Assert.Equal(7, read.Read("NotANumber", 7));
                Assert.Equal(7.5, read.Read("NotANumber", 7.5));
                Assert.True(read.Read("NameOfTopView", true));
                Assert.Equal(3, read.Read("DepthUpValue", 3));
            }
            finally
            {
                // The culture is restored even when an assertion fails, so later facts on this
                // thread do not run in German culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LogCountsAndGroupsMessagesByDrawingAndTool()
        {
            // The logger is a singleton that every fact in the collection shares, so Begin is
            // called first to start from zero counters.
            Logger log = Logger.GetInstance();
            log.Begin();
            log.ModelPath = folder;
            // This warning is logged before any drawing is active, so it must appear ahead of the
            // first drawing heading in the file.
            log.AddWarning("settings file missing", LogItemInformationType.NOTHING);
            log.ActivateDrawing("W1");
            // DRAWINGNAME appends the active drawing's name to the text, giving "Drawing started:
            // W1"; TOOLNAME below appends the active tool's name in the same way.
            log.AddInfo("Drawing started", LogItemInformationType.DRAWINGNAME, false);
            log.ActivateTool("TopViewDepth");
            log.AddError("no view found", LogItemInformationType.TOOLNAME);
            // Exceptions are counted apart from errors, so the totals below are one error, one
            // exception and two warnings (one before W1, one in W2).
            log.AddException("boom", LogItemInformationType.NOTHING);
            log.DeactivateTool();
            log.DeactivateDrawing();
            log.ActivateDrawing("W2");
            log.ActivateTool("DimCOG");
            log.AddWarning("no centre of gravity", LogItemInformationType.NOTHING);
            log.End();

            Assert.Equal(1, log.NumberErrors);
            Assert.Equal(1, log.NumberExceptions);
            Assert.Equal(2, log.NumberWarnings);

            Directory.CreateDirectory(folder);
            string fileName = Path.Combine(folder, "run.log");
            log.SaveToFile(fileName);
            // Lines are trimmed so that headings and entries compare regardless of how they are
            // indented in the file.
            List<string> lines = File.ReadAllLines(fileName).Select(l => l.Trim()).ToList();
            int drawing1 = lines.IndexOf("Drawing: W1");
            int tool1 = lines.IndexOf("Tool: TopViewDepth");
            int drawing2 = lines.IndexOf("Drawing: W2");
            // IndexOf gives -1 for a missing heading, and the first condition rejects that; the
            // order W1, then its tool, then W2 shows how entries are grouped.
            Assert.True(drawing1 >= 0 && drawing1 < tool1 && tool1 < drawing2);
            // InRange is inclusive and FindIndex gives -1 when no line matches, so each message
            // must exist and must lie between the headings of its own drawing and tool.
            Assert.InRange(lines.FindIndex(l => l.StartsWith("INFO") && l.EndsWith("Drawing started: W1")), drawing1, tool1);
            Assert.InRange(lines.FindIndex(l => l.StartsWith("ERROR") && l.EndsWith("no view found: TopViewDepth")), tool1, drawing2);
            Assert.InRange(lines.FindIndex(l => l.StartsWith("WARNING") && l.EndsWith("no centre of gravity")), drawing2, lines.Count);
            Assert.InRange(lines.FindIndex(l => l.StartsWith("WARNING") && l.EndsWith("settings file missing")), 0, drawing1);

            // A second Begin resets all three counters for a new run.
            log.Begin();
            Assert.Equal(0, log.NumberErrors + log.NumberExceptions + log.NumberWarnings);
        }

        [Fact]
        public void SetPlaneCarriesPointsIntoNestedPlanesAndBack()
        {
            Model model = new Model();
            Point onAxis = new Point(1000, 3000, 0);
            // SetPlane converts its registered points in place. Points added before Begin are
            // turned into the new plane's coordinates, and on End every registered point goes back
            // to the coordinates that were current before Begin.
            pelnovel.SetPlane beamPlane = new pelnovel.SetPlane(model);
            beamPlane.AddPoints(onAxis);
            // The origin is (1000,2000,0), local x points along global y and local y along global
            // -x. The point (1000,3000,0) lies 1000 along local x, which gives (1000,0,0).
            beamPlane.Begin(new Point(1000, 2000, 0), new Vector(0, 4000, 0), new Vector(-1, 0, 0));
            try
            {
                AssertPoint(1000, 0, 0, onAxis);
                Point beamEnd = new Point(4000, 0, 0);
                // This point is added after Begin, so it is taken as local: local (4000,0,0)
                // becomes global (1000,6000,0) on End.
                beamPlane.AddPoints(beamEnd);

                Point innerOrigin = new Point(500, 0, 0);
                Point across = new Point(500, 100, 0);
                pelnovel.SetPlane innerPlane = new pelnovel.SetPlane(model);
                innerPlane.AddPoints(innerOrigin, across);
                // The inner plane is nested in the beam plane, with its origin at local (500,0,0)
                // and its x along the beam plane's y. The point (500,100,0) lies 100 along the
                // inner x, which gives (100,0,0).
                innerPlane.Begin(innerOrigin, new Vector(0, 1, 0), new Vector(-1, 0, 0));
                AssertPoint(0, 0, 0, innerOrigin);
                AssertPoint(100, 0, 0, across);
                Point inner = new Point(0, 0, 0);
                innerPlane.AddPoints(inner);
                // The point is registered with both planes. The inner End takes it to beam
                // coordinates, (500,0,0), and the beam End then takes it to global, (1000,2500,0);
                // the planes end in that order.
                beamPlane.AddPoints(inner);
                innerPlane.End();
                AssertPoint(500, 0, 0, inner);
                AssertPoint(500, 100, 0, across);

                beamPlane.End();
                AssertPoint(1000, 3000, 0, onAxis);
                AssertPoint(1000, 6000, 0, beamEnd);
                AssertPoint(1000, 2500, 0, inner);
            }
            finally
            {
                // The model's work plane goes back to the global one, so a failed assertion does
                // not leave later facts working in the beam plane.
                model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
            }
        }

        [Fact]
        public void LicenceCheckRefusesWithoutAValidLicence()
        {
            // Security is a singleton; a unique secret name keeps this licence file apart from any
            // real one and from earlier runs.
            pelnovel.Security security = pelnovel.Security.GetInstance();
            string secretName = "DR001Test" + Guid.NewGuid().ToString("N");
            security.PublicProgramName = "Drawing Definer";
            security.PublicVersionNumber = "1.0";
            security.SecretProgramNameString = secretName;
            security.SecretVersionNumberString = "1.0";

            // The licence file beside the test program carries the secret name and version set
            // above; even so, ObtainPermission(false) must return false.
            string licence = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, secretName + ".lic");
            File.WriteAllLines(licence, new[]
            {
                "Program=" + secretName, "Version=1.0", "Licensee=Anyone",
                "Signature=" + Convert.ToBase64String(new byte[256]),
            });
            try
            {
                Assert.False(security.ObtainPermission(false));
            }
            finally
            {
                // The file is deleted in finally, so no licence file is left beside the test
                // program.
                File.Delete(licence);
            }
        }

        [Fact]
        public void MaterialSequenceFollowsTheRanking()
        {
            // CONCRETE is registered twice; GetRegisterdMaterialsSequence below shows it kept
            // once, in order of first registration: CONCRETE, STEEL, TOTALS.
            MaterialRegister register = new MaterialRegister();
            register.RegisterMaterial(DL_Material.CONCRETE);
            register.RegisterMaterial(DL_Material.STEEL);
            register.RegisterMaterial(DL_Material.TOTALS);
            register.RegisterMaterial(DL_Material.CONCRETE);
            // The ranking mixes ';' and ',' as separators, adds spaces and lower case, names
            // STEEL_GROUP (which is not registered), includes an unknown name and lists TOTALS
            // twice.
            string ranking = "TOTALS; concrete ,UNKNOWN;STEEL_GROUP;TOTALS";

            // With true and false, only registered materials named in the ranking come back, in
            // ranking order and once each; STEEL is registered but not ranked, so it is left out.
            Assert.Equal(new List<DL_Material> { DL_Material.TOTALS, DL_Material.CONCRETE },
                register.GetSequencedDimlinesMaterials(ranking, true, false));
            // A true third argument appends registered materials missing from the ranking, here
            // STEEL, after the ranked ones.
            Assert.Equal(new List<DL_Material> { DL_Material.TOTALS, DL_Material.CONCRETE, DL_Material.STEEL },
                register.GetSequencedDimlinesMaterials(ranking, true, true));
            // With false as the second argument, the ranking decides alone: STEEL_GROUP is taken
            // even though it was never registered, while UNKNOWN is dropped.
            Assert.Equal(new List<DL_Material> { DL_Material.TOTALS, DL_Material.CONCRETE, DL_Material.STEEL_GROUP },
                register.GetSequencedDimlinesMaterials(ranking, false, false));
            Assert.Equal(new List<DL_Material> { DL_Material.CONCRETE, DL_Material.STEEL, DL_Material.TOTALS },
                register.GetRegisterdMaterialsSequence());
        }

        /// <summary>
        /// Each coordinate is compared to six decimal places, which absorbs rounding in the plane
        /// transformations.
        /// </summary>
        private static void AssertPoint(double x, double y, double z, Point point)
        {
            Assert.Equal(x, point.X, 6);
            Assert.Equal(y, point.Y, 6);
            Assert.Equal(z, point.Z, 6);
        }
    }
}
