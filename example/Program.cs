/*
 * Parses the first argument as space-separated "x,y,z" points, collects them into a list and a
 * bounding box, fits a plane, and prints and logs the normal and the box. With three arguments it
 * also opens the named port on a motion controller, moves axis X to the given position, waits for
 * the move to end, then prints port, position and version and closes the port. A wrong argument
 * count returns 2 before anything is opened; otherwise 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using RS232CommuicationProviders;
using Talvovik.Common.Geometry;
using Talvovik.Common.Utils;

namespace Example
{
    /// <summary>
    /// Fits a plane to points and prints its normal and the points' bounding box; given a port,
    /// moves an ATCA stage's X axis and reads the position and version back. Logs to example.log.
    /// Usage: Example "x,y,z x,y,z x,y,z ..." [PORT|Auto POSITION_MM]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // One argument gives the points alone; three add the port and the position. Two would
            // leave the position missing, so only 1 or 3 pass.
            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example \"x,y,z x,y,z x,y,z ...\" [PORT|Auto POSITION_MM]");
                return 2;
            }
            using (Logger log = new Logger())
            {
                log.Open("example.log");
                List<Point3D> points = new List<Point3D>();
                BoundingBox box = new BoundingBox();
                // RemoveEmptyEntries drops the empty tokens that doubled spaces leave. A token
                // with fewer than three comma parts throws, and parts after the third are ignored.
                // For example, "1,2,3 4,5,6" gives two points.
                foreach (string text in args[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] xyz = text.Split(',');
                    Point3D p = new Point3D(Number(xyz[0]), Number(xyz[1]), Number(xyz[2]));
                    points.Add(p);
                    box.AddPoint(p);
                }
                double hessianForm, curvature;
                Point3D normal = PlaneFit.FitPlane(points, out hessianForm, out curvature);
                Console.WriteLine("normal: {0}", normal);
                Console.WriteLine("box: {0}", box);
                log.Log(Logger.Severity.Info, string.Format("fitted {0} points: normal {1}, box {2}", points.Count, normal, box));

                if (args.Length == 3)
                {
                    ATCAMotionController atca = new ATCAMotionController(log);
                    atca.OpenSerialPort(args[1]);
                    atca.SetPosition(AtcaCommands.AxisX, Number(args[2]));
                    // Checks every 50 ms until axis X reports stopped, so the position printed
                    // below is read after the move.
                    while (!atca.IsStopped(AtcaCommands.AxisX))
                        Thread.Sleep(50);
                    Console.WriteLine("port: {0}", atca.PortName);
                    // InvariantCulture prints '.' as the decimal separator, the same form Number
                    // reads.
                    Console.WriteLine("position: {0}", atca.GetPosition(AtcaCommands.AxisX).ToString(CultureInfo.InvariantCulture));
                    Console.WriteLine("version: {0}", atca.GetControllerVersion());
                    log.Log(Logger.Severity.Info, "moved X on " + atca.PortName);
                    atca.CloseSerialPort();
                }
            }
            return 0;
        }

        /// <summary>
        /// Parsing with the invariant culture reads "0.5" the same under any locale. Text that is
        /// not a number throws.
        /// </summary>
        static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
