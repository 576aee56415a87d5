/*
 * Reads the AEC drawing setup of the working database and maps its linear unit to the library's
 * own unit type; GetDrawingUnits relies on GetDrawingSetupVariables for the setup object.
 */
using Acaa = Autodesk.AutoCAD.ApplicationServices;
using Acbr = Autodesk.AutoCAD.Runtime       ;
using Acg = Autodesk.AutoCAD.Geometry;
using Acgi = Autodesk.AutoCAD.GraphicsInterface;
using Aec = Autodesk.Aec.DatabaseServices;
using Aecaa = Autodesk.Aec.ApplicationServices;
using System.Windows.Forms;

namespace JalriTix.Cad.Aca.Utils {
	using Acd = Autodesk.AutoCAD.DatabaseServices;

	public static class GeneralAcaTools { 
		/// <summary>
		/// Returns the drawing units via Aecaa.DrawingSetupVariables
		/// </summary>
		/// <returns>Units</returns>
		public static JalriTix.Mathematics.Units.Unit GetDrawingUnits() {
			// Millimeters is the fallback, so any linear unit other than millimeter, meter or
			// centimeter, inch for example, is reported as millimeters.
			JalriTix.Mathematics.Units.Unit tmp = Mathematics.Units.Unit.Millimeters;
			Autodesk.Aec.BuiltInUnit  units;
			using (Acd.Transaction outerTrans = Acd.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction()) {
				units = GetDrawingSetupVariables().LinearUnit;
				outerTrans.Commit();
			}

			switch (units) {
				case Autodesk.Aec.BuiltInUnit.Millimeter:
					tmp = Mathematics.Units.Unit.Millimeters; 
					break;
				case Autodesk.Aec.BuiltInUnit.Meter:
					tmp  = Mathematics.Units.Unit.Meters;
					break;
				case Autodesk.Aec.BuiltInUnit.Centimeter:
					tmp = Mathematics.Units.Unit.Centimeters;
					break;
				default :
					break;
			}
			return tmp;
		}
		/// <summary>
		///   Set up a working database as active database and open drawing setuppage for active drawing
		/// </summary>
		/// <returns>Autodesk.Aec.ApplicationServices.DrawingSetupVariables</returns>
		public static Aecaa.DrawingSetupVariables GetDrawingSetupVariables() {
			Acd.Database wDb = Acd.HostApplicationServices.WorkingDatabase;
			Acd.TransactionManager tm = wDb.TransactionManager;
			using (Acd.Transaction trans = tm.StartTransaction()) {
			Acd.ObjectId idDwgSetupVars = Aecaa.DrawingSetupVariables.GetInstance(wDb, false);
			// Opened through the transaction manager inside a transaction that is committed before
			// the object is returned to callers such as GetDrawingUnits.
			Aecaa.DrawingSetupVariables AECDwgSetupVar = (Aecaa.DrawingSetupVariables)tm.GetObject(idDwgSetupVars, Acd.OpenMode.ForRead);
			trans.Commit();
			return AECDwgSetupVar;
			}
		}
	}
}
