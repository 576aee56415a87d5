/*
 * Lets the user select AEC entities, optionally clears their display overrides, and for each
 * display representation of the entity's class opens either the entity's override or the
 * representation's default display properties. DisplayProps drives the selection and the lookup,
 * and DeleteDisplayOverrides does the clearing inside the same transaction.
 */
using Aec = Autodesk.Aec.DatabaseServices;
using Acaa = Autodesk.AutoCAD.ApplicationServices;
using JalriTix.Cad.Acd.Utilities;
namespace JalriTix.Cad.Aca.Utils  {
	using Acd = Autodesk.AutoCAD.DatabaseServices;

	public class Display {

		/// <summary>
		/// Reads the display properties of the selected AEC entities and optionally removes their display overrides
		/// </summary>
		/// <param name="delete">If true delete the overrides</param>
		public void DisplayProps(bool delete) {
			Acd.Database db = Acaa.Core.Application.DocumentManager.MdiActiveDocument.Database;
			Acd.TransactionManager tm = db.TransactionManager;
			// One transaction covers every selected entity; it is committed only if the loop
			// finishes, aborted on any exception, and disposed in either case.
			Acd.Transaction trans = db.TransactionManager.StartTransaction();

			Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tm.GetObject(
				db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
			Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btrRec =
			                                                (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)
			                                                tm.GetObject(
			                                                                                              bt[
			                                                                                             		Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace],
			                                                                                              Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);

			Aec.DictionaryDisplaySet DisplayPropStyles = new Aec.DictionaryDisplaySet(db,false);

			try {
				JalriTix.Cad.Acd.Utilities.Selection myClassSelector = new Selection() {AddMessage = "Select AEC entities :",
				                                                             AllowedClasses  = {{ typeof(Aec.Geo),false},},
				                                                             RemoveMessage = "Remove AEC entities :"};
			
				myClassSelector.CollectObjectIDs(false);
				foreach (Acd.ObjectId id in myClassSelector.ObjectIDs) {
					Aec.Geo currentGeo = trans.GetObject(id,Acd.OpenMode.ForRead) as Aec.Geo;
					if (delete == true) {
						// Overrides are cleared before the representations are read, so the lookup
						// below sees the state after removal.
						DeleteDisplayOverrides(currentGeo);
					}
					// Lists every display representation that applies to the entity's runtime
					// class.
					Aec.DisplayRepresentationManager drMgr = new Aec.DisplayRepresentationManager(db);
					Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection objIdRepr = drMgr.GetAllDisplayRepresentationsWorkForSpecifiedClass(currentGeo.GetRXClass());
						
	
					Aec.DisplayRepresentation currentdrObj = null;
					foreach (Acd.ObjectId drId in objIdRepr) {
						currentdrObj = trans.GetObject(drId,Acd.OpenMode.ForRead) as Aec.DisplayRepresentation;
						Acd.ObjectId objDisplayProps = currentdrObj.DisplayPropertiesClass;
							
						Acd.ObjectId filterId = currentdrObj.FindDisplayPropertiesOverride(currentGeo);
						Acd.ObjectId idDisplayProps = Acd.ObjectId.Null;
							
							
						// The entity's own override is opened when one exists; otherwise the
						// representation's default display properties are opened, and a null
						// default id is skipped.
						if (filterId!=Acd.ObjectId.Null) {
							trans.GetObject(filterId,Acd.OpenMode.ForRead);
						} 
						else {
							idDisplayProps = currentdrObj.DefaultDisplayPropertiesId;
							if(!idDisplayProps.IsNull) {
								trans.GetObject(idDisplayProps, Acd.OpenMode.ForRead);
							}
						}
							
					}
				}
				trans.Commit();
			}
			catch (System.Exception) {
				trans.Abort();
			}
			finally {
				trans.Dispose();
			}
		}


		/// <summary>
		/// Remove all displayoverrides
		/// </summary>
		/// <param name="myGeo">An AEC Geo object</param>
		public static void DeleteDisplayOverrides(Aec.Geo myGeo) {
			try {
				// The caller opens the object for read, so it is upgraded here before the change;
				// an object already open for write is left as it is.
				if (!myGeo.IsWriteEnabled) {
					myGeo.UpgradeOpen();
				}
				// Any exception is ignored, so a failed clear leaves the overrides as they were.
				myGeo.Overrides.Clear();
			}
			catch (System.Exception) {
			}
		}
	}
}
