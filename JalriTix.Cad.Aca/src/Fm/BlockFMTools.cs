/*
 * Turns model-space entities that carry any of the configured property sets into block references
 * whose invisible attributes hold the property values, and lets the user copy picked texts into
 * room property sets. CreateBlockDefs loads the settings into _conf, then checks each model-space
 * entity against the configured property sets and gathers their values into a hashtable. In insert
 * mode it builds a reference to a configured block; otherwise it explodes AEC building or
 * architectural objects into one named block reference. It appends each reference to model space
 * and passes it to ApplyAttributes. GrabSpaceNameNumber loops over space picks until
 * ContinueWithSpaces returns false.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Acaa = Autodesk.AutoCAD.ApplicationServices;
using Aec = Autodesk.Aec.DatabaseServices;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.Cad.Aca.PropertyManager;
using Autodesk.AutoCAD.Geometry;
using JalriTix.Cad.Aca.Properties;


namespace JalriTix.Cad.Aca.Fm {
	using Acd = Autodesk.AutoCAD.DatabaseServices;

	public partial class  BlockFMTools {
		/// <summary>
		/// Selects what GrabSpaceNameNumber fills. Name fills only the name property and Number
		/// only the number property. Both asks for the number first, then the name.
		/// </summary>
		public enum NumberingType {
			Name = 0,
			Number = 1,
			Both = 2
		}
		
		/// <summary>
		/// Loaded at the start of CreateBlockDefs from the assembly's configuration; every setting
		/// lookup in that method reads through it, so it must be set before the model-space loop.
		/// </summary>
		private Configuration _conf;

		public BlockFMTools() {
		
		}

		/// <summary>
		/// Creates block definitions for FM purpose
		/// </summary>
		public void CreateBlockDefs() {
			Database _db = Acaa.Core.Application.DocumentManager.MdiActiveDocument.Database;
			Acd.TransactionManager _tacman = Acaa.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager;

			ConfigManager.Manager AutoCADConfiguration = new ConfigManager.Manager(this.GetType().Assembly, true);
			_conf = AutoCADConfiguration.MyConfiguration;


			Blocks                         blocks  = new Blocks();
			PropertyManager.MyPropertyManager pManager = new PropertyManager.MyPropertyManager();
			
			string blockname = _conf.AppSettings.Settings["FMBlockName"].Value.ToString();
			// Property set names may be split by commas or semicolons and are trimmed per entry,
			// so "A, B;C" gives A, B and C.
			string[] readerprops = _conf.AppSettings.Settings["FMBlockPropertySets"].Value.ToString().Split(',', ';');

				// One transaction covers the whole model-space pass; nothing is saved until the
				// Commit after the loop.
				Acd.Transaction trans = _tacman.StartTransaction();
				using (trans) {
					Acd.BlockTable bt = (Acd.BlockTable)trans.GetObject(_db.BlockTableId,Acd.OpenMode.ForRead);
					Acd.BlockTableRecord btr = 	(Acd.BlockTableRecord)trans.GetObject(bt[Acd.BlockTableRecord.ModelSpace],Acd.OpenMode.ForWrite);

					foreach (ObjectId id in btr) {
						
						Acd.Entity e = trans.GetObject(id,OpenMode.ForRead) as Acd.Entity;
						Acd.BlockReference myBlock = null;
						bool gotProps = false;
						// The values of all matching property sets of one entity are merged here;
						// Add throws on a repeated key and the empty catch swallows it, so the set
						// listed first in FMBlockPropertySets wins.
						Hashtable   hTable = new Hashtable();
						for (int i = 0; i < readerprops.Length; i++) {
							string curProperty = readerprops[i].Trim();
							if (pManager.CheckForPsetAtEntity(curProperty, e.Id,false)) {
								gotProps = true;
								bool combineNames = true;
								// TryParse overwrites the default true with false when the setting
								// is not a valid boolean, so names are only combined when it
								// parses as true.
								bool.TryParse(_conf.AppSettings.Settings["CombineNames"].Value,out combineNames);
								Hashtable tmpProps = pManager.GetPropertiesAndValuesByStylename(curProperty,e,combineNames);
								foreach (Object key in tmpProps.Keys) {
									try {
										hTable.Add(key.ToString(),tmpProps[key].ToString());
									} 
									catch (System.Exception) {
									}
								}
							}
						}
						if (gotProps) {
							Point3d insertpoint = Point3d.Origin;

							
							// InsertBlock chooses the mode. True places the configured block at
							// the entity. False explodes AEC objects into their own block
							// reference and erases the source.
							if (Convert.ToBoolean(_conf.AppSettings.Settings["InsertBlock"].Value)) {
								if (blocks.HasBlockDefinition(blockname)) {
									
									ObjectId objidBlockDef = blocks.GetIdForBlockDefinition(blockname);
									if (objidBlockDef != ObjectId.Null) {
										// Export as block reference
										Point3dCollection stretchPoints = new Point3dCollection(); // get points
										e.GetStretchPoints(stretchPoints);

										// The block goes to the first stretch point the entity
										// reports; in explode mode insertpoint stays at the
										// origin, which is also where ApplyAttributes places the
										// attributes.
										insertpoint = stretchPoints[0];

										myBlock = new BlockReference(insertpoint,objidBlockDef);
									}
								}

							}
							else {
								// Only entities whose type name contains one of these fragments
								// are exploded; the block name starts from the alternate name of
								// the entity's style.
								if (e.ToString().Contains(".Building.") || e.ToString().Contains(".Architectural.")) {
									
									string itemname = null;
									Aec.Geo obj = e as Aec.Geo;
									Aec.DictionaryRecord prodRecord = _tacman.GetObject(obj.StyleId,Acd.OpenMode.ForRead)
											as Aec.DictionaryRecord;
									itemname = prodRecord.AlternateName;

									// Give it the prefix and suffix for Block export
									if (e.ToString().Contains("Device")) {
										// The type name picks the prefix and suffix pair, e.g.
										// with DevicePrefix "D_" and DeviceSuffix "_01" the
										// alternate name "Lamp" becomes "D_Lamp_01"; other AEC
										// types keep the bare name.
										itemname  = _conf.AppSettings.Settings["DevicePrefix"].Value  + itemname + _conf.AppSettings.Settings["DeviceSuffix"].Value;
									} 
									else if (e.ToString().Contains("Symbol")) {
										itemname  = _conf.AppSettings.Settings["SymbolPrefix"].Value  + itemname + _conf.AppSettings.Settings["SymbolSuffix"].Value;
									} 
									else if (e.ToString().Contains("MultiViewPart")) {
										itemname  = _conf.AppSettings.Settings["MVPARTPrefix"].Value  + itemname + _conf.AppSettings.Settings["MVPARTSuffix"].Value;
									} 
									// Characters not allowed in block names are replaced by the
									// StringReplacement setting before the name is given to the
									// cloned definition.
									itemname = StringUtils.ReplaceInvalidCharsInBlockName(itemname,_conf.AppSettings.Settings["StringReplacement"].Value);
									Acd.DBObjectCollection explodeOut = new DBObjectCollection();
									e.Explode(explodeOut);
									int blockRefCount = 0;
									foreach (Acd.DBObject ob in explodeOut) {

										if (ob.ToString().Contains("BlockReference")) {
											blockRefCount++;
											myBlock = ob as Acd.BlockReference;
											Acd.BlockTableRecord rec = _tacman.GetObject(myBlock.BlockTableRecord,Acd.OpenMode.ForRead)
													as Acd.BlockTableRecord;
											// An anonymous definition is copied into a record
											// named itemname, the reference is repointed to the
											// copy and the anonymous record is erased; if the copy
											// gets no id, the reference is dropped.
											if (rec.IsAnonymous) {
												Acd.BlockTableRecord newRec = new BlockTableRecord();												
												blocks.CloneAnonymousBlockRecord(_db, ref rec, ref newRec, ref trans, itemname);
												if (newRec.Id != ObjectId.Null) {
													myBlock = ob as Acd.BlockReference;
													myBlock.BlockTableRecord = newRec.Id;

													rec.UpgradeOpen();
													rec.Erase();
												} else {
													myBlock = null;
												}
											}
										}
									}
									// The source AEC object is erased after exploding only when
									// exactly one block reference was found and kept; otherwise it
									// stays and no block is appended.
									if (myBlock != null && blockRefCount == 1) {
										// e was opened for read, so it has to be upgraded before
										// Erase.
										e.UpgradeOpen();
										e.Erase();
									} else {
										myBlock = null;
									}
								}
							}

							// In explode mode a block reference is appended only when it is the
							// single one found in the exploded set.
							if (myBlock != null) {
								btr.AppendEntity(myBlock);
								trans.AddNewlyCreatedDBObject(myBlock,true);

								// Called only after the reference is in the database and the
								// transaction, since ApplyAttributes opens its block definition by
								// id.
								ApplyAttributes(myBlock,hTable,insertpoint);
							}
						}
					} // Model space entity loop end
                    Acaa.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n"+Resources.sFMExportFinished.ToString()+"\n");
					trans.Commit();
				}

		}

		/// <summary>
		/// Apply attributes to the block reference. The sub gets the properties as hashtable and creates
		/// an attribute definition and an attribute reference for each.
		/// </summary>
		/// <param name="_myRecord">The block reference</param>
		/// <param name="htProperties">The hashtable with the found properties</param>
		/// <param name="p">Point</param>
		private static void ApplyAttributes(Acd.BlockReference _myRecord, Hashtable htProperties, Point3d p) {
			Database _db                      = Acaa.Core.Application.DocumentManager.MdiActiveDocument.Database;
			
			Acd.TransactionManager _tacman =
				Acaa.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager;


			// This transaction starts while the caller's is still open, so its changes become
			// final only when the outer one commits; any exception aborts every attribute added
			// here for this reference.
			using (Acd.Transaction trans = _tacman.StartTransaction()) {
				try {
					Acd.BlockTableRecord btr =
							(Acd.BlockTableRecord)trans.GetObject(_myRecord.BlockTableRecord, Acd.OpenMode.ForWrite);
					foreach (Object key in htProperties.Keys) {
						Object tmpValue = htProperties[key];

						bool newAttribute = true;

						// Scans the definition for an attribute definition with the same tag
						// (exact, case-sensitive compare), so each tag is defined once even when
						// several references share the block.
						foreach (ObjectId id in btr) {
							Acd.DBObject obj = trans.GetObject(id, Acd.OpenMode.ForRead);
							if (obj.GetType().ToString().Contains("AttributeDefinition")) {
								if ((obj as AttributeDefinition).Tag == key.ToString()) {
									newAttribute = false;
									break;
								}
							}
						}

						if (newAttribute) {
							AttributeDefinition newDef = new AttributeDefinition();

							newDef.SetDatabaseDefaults();
							newDef.LockPositionInBlock = true;
							newDef.Invisible           = true;
							newDef.Position            = p;
							newDef.Tag = key.ToString();

							btr.AppendEntity(newDef);
							trans.AddNewlyCreatedDBObject(newDef, true);
						}

						// A reference is added for every key, whether or not the definition
						// already had the tag; a null value leaves its text unset.
						AttributeReference newRef = new AttributeReference();
						newRef.SetDatabaseDefaults();
						newRef.LockPositionInBlock = true;
						newRef.Invisible           = true;
						newRef.Position            = p;
						newRef.Tag = key.ToString();
						if (tmpValue != null) {
							newRef.TextString = tmpValue.ToString();
						}
						_myRecord.AttributeCollection.AppendAttribute(newRef);
						trans.AddNewlyCreatedDBObject(newRef, true);

					}

					trans.Commit();
				}
				catch (System.Exception) {
					trans.Abort();
				}
			}
		}

		/// <summary>
		/// Lets the user pick spaces and assigns picked texts to the room name and/or room number properties of each space
		/// </summary>
		/// <param name="type"><see cref="NumberingType"/></param>
		public static  void  GrabSpaceNameNumber (NumberingType type) {

			Database _db = 	Acaa.Core.Application.DocumentManager.MdiActiveDocument.Database;
			Editor   _ed    = Acaa.Core.Application.DocumentManager.MdiActiveDocument.Editor;

			// All picks share one transaction that is committed only after the user stops. An
			// exception or the early return below leaves it uncommitted, so values set for earlier
			// spaces are discarded too.
			using (Acd.Transaction   trans = _db.TransactionManager.StartTransaction()) {
				try {
					do {
						PromptEntityOptions selectOption = new PromptEntityOptions("\nBitte einen Raum wählen!");

						// Give the user some clues
						selectOption.AllowNone               = false;
						selectOption.AllowObjectOnLockedLayer = false;
						selectOption.SetRejectMessage("Kein Raum gewählt !");

						// Only Space entities, and with true also classes derived from it, are
						// accepted by the pick.
						selectOption.AddAllowedClass(typeof (Autodesk.Aec.Arch.DatabaseServices.Space),true);

						PromptEntityResult selectOptionResult = _ed.GetEntity(selectOption);

						// A cancelled or failed pick skips the assignment but still asks whether
						// to continue.
						if (selectOptionResult.Status == PromptStatus.OK) {
							Autodesk.Aec.Arch.DatabaseServices.Space selectedSpace =
								trans.GetObject(selectOptionResult.ObjectId, Acd.OpenMode.ForRead, false, false)
								as Autodesk.Aec.Arch.DatabaseServices.Space;
							if (selectedSpace == null) {
								return;
							}
							// Each target is given as a property set name and a property name
							// joined by ':'.
							switch (type) {
								case NumberingType.Number:
									GetValueFromTextForPset(trans, _ed, selectedSpace, "Text für RaumNummer wählen : ",
									                        "BeltalioCAFM:RaumNummer");
									break;
								case NumberingType.Name:
									GetValueFromTextForPset(trans, _ed, selectedSpace, "Text für RaumName wählen : ",
									                        "BeltalioCAFM:Name_1");
									break;
								case NumberingType.Both:
									GetValueFromTextForPset(trans, _ed, selectedSpace, "Text für RaumNummer wählen : ",
									                        "BeltalioCAFM:RaumNummer");
									GetValueFromTextForPset(trans, _ed, selectedSpace, "Text für RaumName wählen : ",
									                        "BeltalioCAFM:Name_1");
									break;
							}
						}
					} while (ContinueWithSpaces(_ed) == true);
					trans.Commit();
				}
				catch (System.Exception) {
					trans.Abort();
				}
			}
		}

		/// <summary>
		/// Ask user to continue with spaces
		/// </summary>
		/// <param name="ed">The active editor</param>
		/// <returns>True if the user wants to continue</returns>
		private static bool ContinueWithSpaces(Editor ed) {
			bool doContinue = false;
			PromptKeywordOptions cont = new PromptKeywordOptions("Nächster Raum ? : ");
			cont.AppendKeywordsToMessage = true;
			cont.AllowNone = false;
			cont.AllowArbitraryInput = false;
			// yOrN is the same options object as cont, not a copy.
			PromptKeywordOptions yOrN = cont;
			yOrN.Keywords.Add("y");
			yOrN.Keywords.Add("n");
			yOrN.Keywords.Default = "y";

			// Any status other than OK, such as a cancelled prompt, leaves doContinue false and
			// ends the loop in GrabSpaceNameNumber.
			PromptResult pr = ed.GetKeywords(yOrN);
			if (pr.Status == PromptStatus.OK) {
				switch (pr.StringResult) {
					case "y":
						doContinue = true;
						break;
					case "n":
						doContinue = false;
						break;
				}
			}
			return doContinue;
		}		
         	    	

		/// <summary>
		/// Set space name from selection to property set for tag field
		/// </summary>
		/// <param name="objRef">Selection results object</param>
		/// <param name="psetname">The property set and property name, separated by ':'</param>
		private static void SetPsetFromItem(DBObject objRef, string psetname,String pValue) {
			// "BeltalioCAFM:RaumNummer" gives set "BeltalioCAFM" and property "RaumNummer"; text
			// after a second ':' is ignored.
			String[]           splits   = psetname.Split(':');
			PropertyManager.MyPropertyManager pManager = new PropertyManager.MyPropertyManager();
			// The entity is checked for the set before the value is written by property name.
			pManager.CheckForPsetAtEntity(splits[0], objRef.ObjectId,true);

			pManager.SetValuesFromPropertyByName(splits[0], splits[1], objRef, pValue);
		}
		
	}
}
