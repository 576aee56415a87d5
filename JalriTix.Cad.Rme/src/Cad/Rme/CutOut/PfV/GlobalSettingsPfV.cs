/*
 * Holds one process-wide set of cut-out settings: Revit levels, numeric offsets, the current
 * SlaveElementType, an MEP link flag, integer family and family-type ids, and string values for
 * PfV dimensions and trade. A single instance is created lazily and reached through Instance, and
 * each property reads and writes that instance's fields, so a value set by one caller is seen by
 * every other. Proceed is the check to call before placing a PfV, and it passes only once both
 * wall levels are set.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using JalriTix.Cad.Rme.AEC;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace JalriTix.Cad.Rme.CutOut.PfV
{
  public sealed class GlobalSettingsPfV
  {
    #region Singleton
    /// <summary>
    /// Lazy&lt;T&gt; in its default mode creates the instance once, thread-safely, on the first
    /// read of Instance, and nothing is built before that.
    /// </summary>
    private static readonly Lazy<GlobalSettingsPfV> lazy = new Lazy<GlobalSettingsPfV>(() => new GlobalSettingsPfV());

    public static GlobalSettingsPfV Instance { get { return lazy.Value; } }

    /// <summary>
    /// The private constructor leaves every field at its default: levels, the object and the
    /// strings null, ints and doubles zero, and the enum at its zero value.
    /// </summary>
    private GlobalSettingsPfV()
    {
    }
    #endregion

    #region fields
    private Level levelLowerWall;
    private Level levelUpperWall;
    private Level levelLowerSlab;
    private Level levelUpperSlab;
    private Level levelProjectBaseKote;
    private object allConfigs;
    private double offset;
    private double equipmentOffset;
    private double slitOffsetThickness;
    private double slitOffset;
    private SlaveElementType slaveElementType;
    private bool isMepLinked;
    private Level levelLowerLabel;
    private int wallCutoutFamilyId;
    private int wallRoundCutoutFamilyTypeId;
    private int wallRectangularCutoutFamilyTypeId;
    private int slabCutoutFamilyId;
    private int slabRoundCutoutFamilyTypeId;
    private int slabRectangularCutoutFamilyTypeId;
    private int slitWandFamilyId;
    private int slitWandFamilyTypeId;
    private int slitBodenDeckenFamilyId;
    private int slitBodenFamilyTypeId;
    private int slitDeckenFamilyTypeId;
    private int architectCutoutRectangularFamilyId;
    private int architectCutoutRectangularFamilyTypeId;
    private int architectCutoutCircularFamilyId;
    private int architectCutoutCircularFamilyTypeId;
    private string _pfvWidth;
    private string _pfvHeight;
    private string _pfvDepth;
    private string _pfvDiameter;
    private string _pfvBaseOffset;
    private string _pfvTrade;
    private string _offsetFromBaseLevel;
    private string _pfvOffset;
    private string _pfvDepthOffset;
    #endregion

    #region methods
    /// <summary>
    /// Only LevelLowerWall and LevelUpperWall are checked, so slab levels, offsets and family ids
    /// may still be unset when this returns true. When either wall level is null the user gets a
    /// modal message box and the result is false; a fresh instance always fails here.
    /// </summary>
    public bool Proceed()
    {
      if (Instance.LevelLowerWall != null && Instance.LevelUpperWall != null)
      {
        return true;
      }
      else
      {
        MessageBox.Show("Please setup settings correctly before adding pfv to your model!");
        return false;
      }
    }
    #endregion

    #region properties
    /// <summary>
    /// Each property goes through Instance rather than this, which reaches the same fields because
    /// the private constructor allows only one object. Setters accept null without a check, and
    /// clearing a wall level makes Proceed fail again.
    /// </summary>
    public Level LevelLowerWall { get => Instance.levelLowerWall; set => Instance.levelLowerWall = value; }
    public Level LevelUpperWall { get => Instance.levelUpperWall; set => Instance.levelUpperWall = value; }
    public Level LevelLowerSlab { get => Instance.levelLowerSlab; set => Instance.levelLowerSlab = value; }
    public Level LevelUpperSlab { get => Instance.levelUpperSlab; set => Instance.levelUpperSlab = value; }
    public Level LevelLowerLabel { get => Instance.levelLowerLabel; set => Instance.levelLowerLabel = value; }
    public double CurrentOffset { get => Instance.offset; set => Instance.offset = value; }
    /// <summary>
    /// CurrentSlitDepthOffset is backed by slitOffsetThickness, not by a field of its own name, and
    /// CurrentSlitOffset uses slitOffset.
    /// </summary>
    public double CurrentSlitDepthOffset { get => Instance.slitOffsetThickness; set => Instance.slitOffsetThickness = value; }
    public double CurrentSlitOffset { get => Instance.slitOffset; set => Instance.slitOffset = value; }
    public SlaveElementType SlaveType { get => Instance.slaveElementType; set => Instance.slaveElementType = value; }
    public bool IsMEPLinked { get => Instance.isMepLinked; set => Instance.isMepLinked = value; }
    public double CurrentEquipmentOffset { get => Instance.equipmentOffset; set => Instance.equipmentOffset = value; }
    /// <summary>
    /// AllConfigs is held as a plain object with no conversion, while AllConfigsJson is an
    /// auto-property with its own backing field, so setting one never updates the other.
    /// </summary>
    public object AllConfigs { get => Instance.allConfigs; set => Instance.allConfigs = value; }
    public string AllConfigsJson { get; set; }

    /// <summary>
    /// Family and family-type ids are stored as plain ints and are zero until assigned, and nothing
    /// here checks that they match an element in the document.
    /// </summary>
    public int WallCutoutFamilyId { get => Instance.wallCutoutFamilyId; set => Instance.wallCutoutFamilyId = value; }
    public int WallRoundCutoutFamilyTypeId { get => Instance.wallRoundCutoutFamilyTypeId; set => Instance.wallRoundCutoutFamilyTypeId = value; }
    public int WallRectangularCutoutFamilyTypeId { get => Instance.wallRectangularCutoutFamilyTypeId; set => Instance.wallRectangularCutoutFamilyTypeId = value; }

    public int SlabCutoutFamilyId { get => Instance.slabCutoutFamilyId; set => Instance.slabCutoutFamilyId = value; }
    public int SlabRoundCutoutFamilyTypeId { get => Instance.slabRoundCutoutFamilyTypeId; set => Instance.slabRoundCutoutFamilyTypeId = value; }
    public int SlabRectangularCutoutFamilyTypeId { get => Instance.slabRectangularCutoutFamilyTypeId; set => Instance.slabRectangularCutoutFamilyTypeId = value; }

    public int SlitWandFamilyId { get => Instance.slitWandFamilyId; set => Instance.slitWandFamilyId = value; }
    public int SlitWandFamilyTypeId { get => Instance.slitWandFamilyTypeId; set => Instance.slitWandFamilyTypeId = value; }

    public int SlitBodenDeckenFamilyId { get => Instance.slitBodenDeckenFamilyId; set => Instance.slitBodenDeckenFamilyId = value; }
    public int SlitBodenFamilyTypeId { get => Instance.slitBodenFamilyTypeId; set => Instance.slitBodenFamilyTypeId = value; }
    public int SlitDeckenFamilyTypeId { get => Instance.slitDeckenFamilyTypeId; set => Instance.slitDeckenFamilyTypeId = value; }
    
    public int ArchitectCutoutRectangularFamilyId { get => Instance.architectCutoutRectangularFamilyId; set => Instance.architectCutoutRectangularFamilyId = value; }
    public int ArchitectCutoutRectangularFamilyTypeId { get => Instance.architectCutoutRectangularFamilyTypeId; set => Instance.architectCutoutRectangularFamilyTypeId = value; }
    public int ArchitectCutoutCircularFamilyId { get => Instance.architectCutoutCircularFamilyId; set => Instance.architectCutoutCircularFamilyId = value; }
    public int ArchitectCutoutCircularFamilyTypeId { get => Instance.architectCutoutCircularFamilyTypeId; set => Instance.architectCutoutCircularFamilyTypeId = value; }

    /// <summary>
    /// These strings stay null until set, and pfvOffset and pfvDepthOffset are separate from the
    /// doubles CurrentOffset and CurrentSlitDepthOffset.
    /// </summary>
    public string PfVWidth { get => Instance._pfvWidth; set => Instance._pfvWidth = value; }
    public string PfVHeight { get => Instance._pfvHeight; set => Instance._pfvHeight = value; }
    public string PfVDepth { get => Instance._pfvDepth; set => Instance._pfvDepth = value; }
    public string PfVDiameter { get => Instance._pfvDiameter; set => Instance._pfvDiameter = value; }
    public string PfVBaseOffset { get => Instance._pfvBaseOffset; set => Instance._pfvBaseOffset = value; }
    public string PfVTrade { get => Instance._pfvTrade; set => Instance._pfvTrade = value; }
    public string OffsetFromBaseLevel { get => Instance._offsetFromBaseLevel; set => Instance._offsetFromBaseLevel = value; }
    public string pfvOffset { get => Instance._pfvOffset; set => Instance._pfvOffset = value; }
    public string pfvDepthOffset { get => Instance._pfvDepthOffset; set => Instance._pfvDepthOffset = value; }
    #endregion
  }
}
