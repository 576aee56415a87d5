/*
 * Assigns selected block references to the selected spaces that contain them and writes the space
 * name and handle into each block's DeviceToRoom property set. FindRoomRelations asks whether to
 * fall back to a block's extents center, then collects spaces and blocks and asks for
 * confirmation. For each space it tests every block that has not been assigned yet, first against
 * the polyline's bounding box via IsPointInBoundingBox and then with the exact point-in-curve
 * test. Everything runs in one transaction; the elapsed time and a finishing sound follow the
 * commit.
 */
using System;
using System.Collections;
using System.Media;
using System.Windows.Forms;
using System.IO;
using Acaa = Autodesk.AutoCAD.ApplicationServices;
using Acg = Autodesk.AutoCAD.Geometry;
using Aec = Autodesk.Aec.DatabaseServices;

namespace JalriTix.Cad.Aca.Utils {
	using Acd = Autodesk.AutoCAD.DatabaseServices;

	public class RoomRelations {
		public void FindRoomRelations() {

			Acd.Database db = Acaa.Core.Application.DocumentManager.MdiActiveDocument.Database;
			Acd.TransactionManager tm = db.TransactionManager;
			Autodesk.AutoCAD.EditorInput.Editor ed = Acaa.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			LogManager.LogDLG logger = new LogManager.LogDLG();
			Autodesk.AutoCAD.EditorInput.PromptStringOptions searchMethod = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("Search with calculated centerpoint of block? Y/N");
			searchMethod.AllowSpaces = false;
			searchMethod.DefaultValue = "Y";
			
			bool usePlus = false;
			// The answer counts as yes when it contains "y" in any case, so "yes" or "Y" both turn
			// on the extents-center fallback.
			if (ed.GetString(searchMethod).StringResult.ToLower().Contains("y")) {
				usePlus = true;
			}
			
			DateTime  st=System.DateTime.Now;
			Acd.Transaction trans = null;
			try {
				using (trans = tm.StartTransaction()) {

					PropertyManager.MyPropertyManager pManager = new PropertyManager.MyPropertyManager();
					Property.Exchange.ImportProps expMan = new JalriTix.Cad.Aca.Property.Exchange.ImportProps(null, 0);

					// Keys are ids of blocks already assigned; each block goes to the first
					// selected space that contains it and is skipped for all later spaces.
					Hashtable htProcessed = new Hashtable();
					JalriTix.Cad.Acd.Utilities.Selection spcSelect = new JalriTix.Cad.Acd.Utilities.Selection();
					spcSelect.AddMessage = "Select spaces";
					spcSelect.AllowedClasses.Add(typeof(Autodesk.Aec.Arch.DatabaseServices.Space), null);

					JalriTix.Cad.Acd.Utilities.Selection blkSelect = new JalriTix.Cad.Acd.Utilities.Selection();
					blkSelect.AddMessage = "Select blocks";
					blkSelect.AllowedClasses.Add(typeof(Acd.BlockReference), null);

					int count = 1;
					int assignments = 0;
					// Processing needs both selections to succeed; spaces are collected first and
					// the blocks are not asked for if that fails.
					if (spcSelect.CollectObjectIDs(false) && blkSelect.CollectObjectIDs(false)) {
						Autodesk.AutoCAD.EditorInput.PromptStringOptions promptToContinue = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("Continue processing? Y/N");
						promptToContinue.AllowSpaces = false;
						promptToContinue.DefaultValue = "Y";

						bool doProcess = false;
						if (ed.GetString(promptToContinue).StringResult.ToLower().Contains("y")) {
							doProcess = true;
						}

						if (doProcess) {
							foreach (Acd.ObjectId i in spcSelect.ObjectIDs) {
								Acd.Entity curEntity =
									trans.GetObject(i, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Acd.Entity;
								if (curEntity.GetType() == typeof (Autodesk.Aec.Arch.DatabaseServices.Space)) {
									Autodesk.Aec.Arch.DatabaseServices.Space space =
										(Autodesk.Aec.Arch.DatabaseServices.Space) curEntity;

									Acd.Curve spacecurve = space.BaseCurve;

									// Only spaces whose base curve is a Polyline are processed;
									// others are reported and skipped.
									if (spacecurve.GetType() == typeof (Acd.Polyline)) {
										Acd.Polyline spacep = spacecurve as Acd.Polyline;
									} else {
										ed.WriteMessage("Invalid space object found, skips processing!\n");
										continue;
									}

									// A space with several rings is only reported; processing goes
									// on with its base curve.
									if (space.BaseProfile.RingCount > 1) {
										ed.WriteMessage("Space contains more than 1 Ring, not supported. skips processing!\n");
									}
									
									// Reset per space, so the progress message reports the blocks
									// assigned to this space alone.
									assignments = 0;
									foreach (Acd.ObjectId j in blkSelect.ObjectIDs) {
										if (!htProcessed.ContainsKey(j)) {
											Acd.Entity curBlock =
												trans.GetObject(j, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Acd.Entity;
											if (curBlock.GetType() == typeof (Acd.BlockReference)) {
												Acd.BlockReference bRef = (Acd.BlockReference) curBlock;
												// The block position is flattened to Z = 0 before
												// testing.
												Acg.Point3d bRefPos = new Acg.Point3d(bRef.Position.X, bRef.Position.Y, 0);
												space.GetProfile(Autodesk.Aec.Arch.DatabaseServices.SpaceProfileType.Border);
												Acd.Polyline spaceP = (Acd.Polyline) space.BaseCurve;
												// The inclusive extents test runs first, and only
												// blocks inside the polyline's bounding box get the
												// exact point-in-curve test.
												bool bRefIsInBounding = IsPointInBoundingBox(bRefPos, spaceP.GeometricExtents);
												if (spaceP != null & bRefIsInBounding) {
													bool pointIsInside = false;

													// A point on the boundary counts as inside. The test
													// takes the point in the current UCS.
													Acg.Point3d bRefPosUcs = RoomRelationTools.Wcs2Ucs(bRefPos);
													if (RoomRelationTools.isPointInside(bRefPosUcs, spaceP) ==
													    PointResult.PointInsideCurve ||
													    RoomRelationTools.isPointInside(bRefPosUcs, spaceP) == PointResult.PointOnCurve) {
														pointIsInside = true;
													} else if (usePlus) {
														// Fallback when the insertion point misses: the
														// center of the block's extents is tested, e.g.
														// extents from (2,4) to (6,8) give the center (4,6).
														Acd.Extents3d blkExt = bRef.GeometricExtents;
														double bRefCenter_X =
															(blkExt.MaxPoint.X + blkExt.MinPoint.X)/2;
														double bRefCenter_Y =
															(blkExt.MaxPoint.Y + blkExt.MinPoint.Y)/2;
														Acg.Point3d blkRefPos = RoomRelationTools.Wcs2Ucs(new Acg.Point3d(bRefCenter_X, bRefCenter_Y,
														                                        0));

														if (RoomRelationTools.isPointInside(blkRefPos, spaceP) ==
														    PointResult.PointInsideCurve ||
														    RoomRelationTools.isPointInside(blkRefPos, spaceP) ==
														    PointResult.PointOnCurve) {
															pointIsInside = true;
														}
													}
													// Values are written only when the block lies inside
													// and CheckForPsetAtEntity succeeds for the
													// DeviceToRoom set; then the space name and handle
													// are stored and the block is marked as processed.
													if (pointIsInside && pManager.CheckForPsetAtEntity("DeviceToRoom", bRef.Id, true)) {
														if (pointIsInside) {
															expMan.SetProperty(db, trans, bRef, "DeviceToRoom", "Spacename", space.Name, logger);
															expMan.SetProperty(db, trans, bRef, "DeviceToRoom", "SpaceHandle",
															                    space.Handle.ToString(), logger);
															htProcessed.Add(j, null);
															assignments++;
														} else {
															expMan.SetProperty(db, trans, bRef, "DeviceToRoom", "Spacename", "Outside", logger);
															expMan.SetProperty(db, trans, bRef, "DeviceToRoom", "SpaceHandle",
															                    "none", logger);
														}
													}

												}
												// The polyline taken from BaseCurve is disposed
												// after each block test.
												spaceP.Dispose();
											}
										}
										
									}
									ed.WriteMessage(string.Format("Space {0} of {1} processed, {2} blocks assigned.\n", count,
									                              spcSelect.ObjectIDs.Count, assignments));
									// Logged entries are shown after each space, not once at the
									// end.
									if (logger.HasLogEntries())
										logger.ShowDialog();
									count++;
								}
							}
						}
					}
					trans.Commit();
					DateTime et = System.DateTime.Now;
					ed.WriteMessage(string.Format("Execution Time : {0}\n", et-st));
					// After the commit the tada sound loops until the user answers the prompt;
					// when the file is absent a short exclamation sound plays instead.
					SoundPlayer player = new SoundPlayer();
					string mp3File = @"C:\Windows\Media\tada.wav";
					if (File.Exists(mp3File)) {
						player.SoundLocation = mp3File;
						player.Load();
						player.PlayLooping();
						Autodesk.AutoCAD.EditorInput.PromptStringOptions wait = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("End processing, press key");
						wait.AllowSpaces = false;
						ed.GetString(wait);
						player.Stop();
					}
					else {
						System.Media.SystemSounds.Exclamation.Play();
					}
				}
			}
			catch (System.Exception ex) {
				// The using block has already disposed the transaction, which rolls back uncommitted changes.
				ed.WriteMessage(string.Format("Error while processing: {0}\n", ex.Message));
			}
		}

		/// <summary>
		/// All four edges count as inside and Z is ignored, e.g. (10,3) is inside extents
		/// (0,0)-(10,10) while (10.1,3) is not.
		/// </summary>
		private bool IsPointInBoundingBox(Acg.Point3d m_point, Acd.Extents3d Ext) {
			bool status = false;
			if (m_point.X >= Ext.MinPoint.X)
				if (m_point.Y >= Ext.MinPoint.Y)
					if (m_point.X <= Ext.MaxPoint.X)
						if (m_point.Y <= Ext.MaxPoint.Y) {
							status = true;
						}
			return status;
		}
	}
}
