using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JalriTix.Mathematics.GeoLib;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace JalriTix.Cad.IFC
{
    /// <summary>
    /// Reads the MEP flow segments and the storeys of an IFC model; lengths are handed out in millimetres.
    /// </summary>
    public static class IfcMep
    {
        /// <summary>
        /// Asks for an IFC file and opens it; null when the dialog is cancelled.
        /// </summary>
        public static IfcStore GetIfcModel()
        {
            using (var dialog = new OpenFileDialog { Filter = "IFC (*.ifc)|*.ifc", Title = "Select the IFC file" })
            {
                return dialog.ShowDialog() == DialogResult.OK ? IfcStore.Open(dialog.FileName) : null;
            }
        }

        /// <summary>
        /// One object per flow segment: start and end of its extruded body (the placement's origin where it has
        /// none), its system, material and storey, and the nominal diameter from the named property of the named
        /// property set (0 where the segment has none).
        /// </summary>
        public static List<FlowSegmentObject> GetFlowSegments(IfcStore model, string propertySetName, string diameterParameterName)
        {
            double mm = model.ModelFactors.OneMilliMeter;
            var segments = new List<FlowSegmentObject>();
            foreach (var segment in model.Instances.OfType<IIfcFlowSegment>())
            {
                var frame = Frame.Of(segment.ObjectPlacement);
                var points = new Point3DCollection();
                var body = segment.Representation?.Representations.Where(r => r.RepresentationIdentifier == "Body")
                    .SelectMany(r => r.Items).OfType<IIfcExtrudedAreaSolid>().FirstOrDefault();
                if (body != null)
                {
                    frame = frame.Then(body.Position);
                    var direction = Frame.Unit(body.ExtrudedDirection, 0, 0, 1);
                    points.Add(frame.Point(0, 0, 0, mm));
                    points.Add(frame.Point(direction[0] * body.Depth, direction[1] * body.Depth, direction[2] * body.Depth, mm));
                }
                else
                {
                    points.Add(frame.Point(0, 0, 0, mm));
                }

                var diameter = segment.IsDefinedBy.Select(r => r.RelatingPropertyDefinition).OfType<IIfcPropertySet>()
                    .Where(p => p.Name == propertySetName).SelectMany(p => p.HasProperties).OfType<IIfcPropertySingleValue>()
                    .FirstOrDefault(p => p.Name == diameterParameterName)?.NominalValue;
                segments.Add(new FlowSegmentObject
                {
                    Points = points,
                    Systemname = segment.HasAssignments.OfType<IIfcRelAssignsToGroup>().Select(r => r.RelatingGroup).OfType<IIfcSystem>().FirstOrDefault()?.Name,
                    Material = segment.HasAssociations.OfType<IIfcRelAssociatesMaterial>().Select(r => r.RelatingMaterial).OfType<IIfcMaterial>().FirstOrDefault()?.Name,
                    LevelName = segment.ContainedInStructure.FirstOrDefault()?.RelatingStructure?.Name,
                    NominalDiameter = diameter == null ? 0 : System.Convert.ToDouble(diameter.Value) / (diameter is IfcLengthMeasure ? mm : 1)
                });
            }
            return segments;
        }

        /// <summary>
        /// The storeys of the model, by their names.
        /// </summary>
        public static List<LevelObject> GetLevels(IfcStore model)
        {
            return model.Instances.OfType<IIfcBuildingStorey>().Select(s => new LevelObject { Name = s.Name }).ToList();
        }

        /// <summary>
        /// A placement in world coordinates: its origin and its three axes.
        /// </summary>
        private class Frame
        {
            private double[] o = { 0, 0, 0 }, x = { 1, 0, 0 }, y = { 0, 1, 0 }, z = { 0, 0, 1 };

            /// <summary>
            /// A local placement resolved through the placements it is relative to.
            /// </summary>
            public static Frame Of(IIfcObjectPlacement placement)
            {
                var local = placement as IIfcLocalPlacement;
                return local == null ? new Frame() : Of(local.PlacementRelTo).Then(local.RelativePlacement as IIfcAxis2Placement3D);
            }

            public Frame Then(IIfcAxis2Placement3D placement)
            {
                if (placement == null)
                    return this;
                var axis = Unit(placement.Axis, 0, 0, 1);
                var reference = Unit(placement.RefDirection, 1, 0, 0);
                double d = reference[0] * axis[0] + reference[1] * axis[1] + reference[2] * axis[2];
                var xAxis = Unit(null, reference[0] - d * axis[0], reference[1] - d * axis[1], reference[2] - d * axis[2]);
                var yAxis = new[] { axis[1] * xAxis[2] - axis[2] * xAxis[1], axis[2] * xAxis[0] - axis[0] * xAxis[2], axis[0] * xAxis[1] - axis[1] * xAxis[0] };
                var location = placement.Location;
                return new Frame
                {
                    o = Apply(location?.X ?? 0, location?.Y ?? 0, location?.Z ?? 0, true),
                    x = Apply(xAxis[0], xAxis[1], xAxis[2], false),
                    y = Apply(yAxis[0], yAxis[1], yAxis[2], false),
                    z = Apply(axis[0], axis[1], axis[2], false)
                };
            }

            /// <summary>
            /// A local point in world coordinates, in millimetres.
            /// </summary>
            public Point3D Point(double px, double py, double pz, double oneMilliMeter)
            {
                var p = Apply(px, py, pz, true);
                return new Point3D(p[0] / oneMilliMeter, p[1] / oneMilliMeter, p[2] / oneMilliMeter);
            }

            private double[] Apply(double px, double py, double pz, bool isPoint)
            {
                return Enumerable.Range(0, 3).Select(i => (isPoint ? o[i] : 0) + x[i] * px + y[i] * py + z[i] * pz).ToArray();
            }

            /// <summary>
            /// The direction scaled to length 1; the given default where there is none.
            /// </summary>
            public static double[] Unit(IIfcDirection direction, double dx, double dy, double dz)
            {
                var v = direction == null ? new[] { dx, dy, dz } : new[] { direction.X, direction.Y, direction.Z };
                double length = System.Math.Sqrt(v.Sum(c => c * c));
                return v.Select(c => c / length).ToArray();
            }
        }
    }
}
