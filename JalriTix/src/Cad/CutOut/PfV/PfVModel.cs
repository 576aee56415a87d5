/*
 * Implements IPfVModel around one PfVModelData, ActualModel, and an IFC file path; ActualModel is
 * get-only, so only a constructor or initializer can set it.
 */
using System.Collections.Generic;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc;
using Xbim.Ifc4.MaterialResource;
using Xbim.Ifc4.StructuralElementsDomain;
using Xbim.Common.Exceptions;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.TopologyResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.QuantityResource;
using Xbim.Ifc4.PresentationAppearanceResource;
using Xbim.Ifc4.PropertyResource;
using System.Xml.Serialization;
namespace Cad.CutOut.PfV {
 public class PfVModel:IPfVModel {private string _iFCFilePath;
  public PfVModelData ActualModel {get;}
  /// <summary>
  /// Static: every instance shares one string-to-PfVModelData dictionary, which is null until
  /// assigned.
  /// </summary>
  private const string PFVDATA=".pfvData";private static Dictionary<string,PfVModelData>IFCModels;
 }
}
