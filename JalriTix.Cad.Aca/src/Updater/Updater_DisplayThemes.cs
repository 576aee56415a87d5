/*
 * Rebuilds the rule components of a display theme style from property values found in the drawing.
 * UpdateDisplaytheme reads the ACA_Updater configuration and asks the user to pick a display
 * theme. It rebuilds only when the theme's style name equals the configured StyleSetName.
 * CollectAccounts then gathers value combinations from model space into a sorted list keyed by
 * combined name. ApplyChangesToDisplayThemeStyle carries over existing colors by name, clears the
 * components, creates one per combination with chained equality rules, and moves combined ("+")
 * components to the front.
 */
using System;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Collections;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;
using JalriTix.ConfigManager;

namespace JalriTix.Cad.Aca.Updater
{
	public class Updater_DisplayThemes
	{
		/// <summary>
		/// Set in UpdateDisplaytheme before CollectAccounts runs; CollectAccounts reads its names
		/// and filters from here.
		/// </summary>
		private MySectionHandlerDisplaytheme section;

		public Updater_DisplayThemes(){

		}	
	
		public void UpdateDisplaytheme()
		{
			Manager mgr = new Manager(Assembly.GetAssembly(this.GetType()));
			try
			{				
				// If the group is missing or of another type, the next line throws, and the outer
				// empty catch ends the command without any message.
				MyConfigSectionGroupHandler_ACA_Updater myGrp = mgr.MyConfiguration.GetSectionGroup("ACA_Updater") as MyConfigSectionGroupHandler_ACA_Updater;
				this.section = myGrp.DisplayThemeSection;
				if (this.section != null)
				{				
					Database mdb=Acad.DocumentManager.MdiActiveDocument.Database;
					Editor ed=Acad.DocumentManager.MdiActiveDocument.Editor;

					PromptEntityOptions deleteOpts = new PromptEntityOptions("Please select the display theme");
					DisplayTheme my = new DisplayTheme();
					deleteOpts.SetRejectMessage("You haven't selected A display theme!");
					// Passing true for exactMatch accepts DisplayTheme objects only and rejects
					// derived types.
					deleteOpts.AddAllowedClass(my.GetType(),true);
					PromptEntityResult deleteResult = ed.GetEntity(deleteOpts);

					if (deleteResult.Status == PromptStatus.OK)
					{                 
						Transaction ta = mdb.TransactionManager.StartTransaction();
						try
						{
							DisplayTheme pipe = (DisplayTheme)ta.GetObject(deleteResult.ObjectId, OpenMode.ForRead);

							// Opened for write because its components are cleared and rebuilt.
							DisplayThemeStyle dts = (DisplayThemeStyle)ta.GetObject(pipe.StyleId, OpenMode.ForWrite);
							// When the names differ, the transaction still commits, but nothing
							// has changed.
							if (this.section.StyleSetName == dts.Name)
							{
								DisplayThemesObjSortedList coll = new DisplayThemesObjSortedList();
								// CollectAccounts starts and aborts its own transaction inside
								// this one, so it only reads.
								this.CollectAccounts(ref coll);
								this.ApplyChangesToDisplayThemeStyle(ref coll, ref dts, ref ta);
								
								// The theme was opened for read, so it must be upgraded before
								// StyleId is assigned.
								pipe.UpgradeOpen();
								pipe.StyleId = dts.Id;
							}
							ta.Commit();
						}
						catch(Exception e)
						{
							Console.WriteLine(e.ToString());
							// Aborting rolls back any components that were already cleared or
							// added.
							ta.Abort();
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs in two passes over the components: the first carries colors into myColl, the second
		/// replaces the components entirely.
		/// </summary>
		private void ApplyChangesToDisplayThemeStyle(ref DisplayThemesObjSortedList myColl, ref DisplayThemeStyle myDisplStyle,ref Transaction tr)
		{
			if (myDisplStyle.DisplayThemeComponents != null)
			{
				if (myDisplStyle.DisplayThemeComponents.Count > 0)
				{
					foreach(DisplayThemeComponentBase h in myDisplStyle.DisplayThemeComponents)
					{
						string name = h.Name;
						foreach (DisplayThemesObj ob in myColl.Values)
						{
							// Matching is by exact name; a component named "DE12 + DEX" passes its
							// ColorIndex to the collected object with that key.
							if (ob.GetObjectName() == name)
							{
								ob.MyColor = ((DisplayComponentEntity)h.DisplayProperties).ColorIndex;
								break;
							}
						}
					}
					// Existing components whose names match no collected combination are dropped
					// here.
					myDisplStyle.DisplayThemeComponents.Clear();
				}
			}
			
			foreach (DisplayThemesObj obj in myColl.Values)
			{
				try
				{
					DisplayThemeComponentBase eb = new DisplayThemeComponentBase();
					eb.SetToStandard(myDisplStyle.Database);
					((Autodesk.Aec.DatabaseServices.ImpObject)eb).SubSetDatabaseDefaults(myDisplStyle.Database);
					eb.Name = obj.GetObjectName();

					if (obj.MyColor == 0)
					{
						((DisplayComponentEntity)eb.DisplayProperties).ColorIndex = 7;
					}
					else
					{
						((DisplayComponentEntity)eb.DisplayProperties).ColorIndex = obj.MyColor;
					}
					myDisplStyle.DisplayThemeComponents.Add(eb);

					try
					{
						// Acts as a container; the per-property conditions are added to its
						// DisplayThemeRules.
						DisplayThemeScheduleDataRule displayThemeRule1 = new DisplayThemeScheduleDataRule();
						displayThemeRule1.SubSetDatabaseDefaults(myDisplStyle.Database);
						displayThemeRule1.SetToStandard(myDisplStyle.Database);
						// Keeps the rule's native object from being deleted along with its managed
						// wrapper once the component holds it.
						Interop.SetAutoDelete(displayThemeRule1, false);
						eb.Rules=displayThemeRule1;
						int count=0;

						foreach (DisplayThemesObjValue ob in obj)
						{
							DisplayThemeScheduleDataRule displayThemeRule2 = new DisplayThemeScheduleDataRule();
							displayThemeRule2.SubSetDatabaseDefaults(myDisplStyle.Database);
							displayThemeRule2.SetToStandard(myDisplStyle.Database);
							Interop.SetAutoDelete(displayThemeRule2, false);
							displayThemeRule2.ComparisonOperator = DisplayThemeRuleComparisonOperator.Equals;
							displayThemeRule2.PropertyOwnerName = ob.PropSet;
							displayThemeRule2.PropertyName = ob.PropName;
							displayThemeRule2.Value = ob.PropValue;
							// Every rule except the last is joined to the next with And; with
							// three values, rules 0 and 1 get And and rule 2 keeps its default.
							if (obj.Count > 1 && count < (obj.Count-1))
							{
								displayThemeRule2.NextNodeOperator = DisplayThemeNextNodeOperator.And;
							}

							displayThemeRule1.DisplayThemeRules.Add(displayThemeRule2);
							count++;
						}
					}
					catch (Exception)
					{
					}

				}
				catch (Exception)
				{
				}

			}
			// Each combined component in turn is moved to index 0, so the last one moved ends up
			// first, ahead of all single-value components.
			foreach (DisplayThemeComponentBase eb in myDisplStyle.DisplayThemeComponents)
			{
				try
				{
					if (eb.Name.Contains("+"))
					{
						int index = myDisplStyle.DisplayThemeComponents.IndexOf(eb);
						if (index > 0)
						{
							myDisplStyle.DisplayThemeComponents.RemoveAt(index);
							myDisplStyle.DisplayThemeComponents.Insert(0,eb);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
	

		/// <summary>
		/// Fills the list with one entry per distinct combination of valid property values, taken
		/// from matching property sets on model-space entities.
		/// </summary>
		private void CollectAccounts(ref DisplayThemesObjSortedList collDisplObj)
		{		
			if (collDisplObj == null)
			{
				collDisplObj = new DisplayThemesObjSortedList();
			}
			Database mdb=Acad.DocumentManager.MdiActiveDocument.Database;
			TransactionManager tm = mdb.TransactionManager;
			BlockTable bt = null;

			using (Transaction ta = tm.StartTransaction())
			{
				try
				{
					bt = (BlockTable)ta.GetObject(mdb.BlockTableId, OpenMode.ForRead);
            
					BlockTableRecord btr = (BlockTableRecord)ta.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead, false);
					ArrayList propertySetNames = this.section.GetPropertysetnames();
					ArrayList propertyNames = this.section.GetPropertyNames();
					foreach (ObjectId id in btr)
					{
						try
						{
							Entity en = (Entity)ta.GetObject(id, OpenMode.ForRead);
							// Matches by substring of the full type name; for example, an
							// ObjectName of "Wall" matches any type whose name contains "Wall".
							if (en.GetType().ToString().Contains(this.section.ObjectName))
							{
								foreach (ObjectId id1 in PropertyDataServices.GetPropertySets(en))
								{
									try
									{
										PropertySet pset = (PropertySet)ta.GetObject(id1, OpenMode.ForRead);
										if (propertySetNames.Contains(pset.PropertySetDefinitionName) == true)
										{											
											DisplayThemesObj coll = new DisplayThemesObj();
											foreach (string proper in propertyNames)
											{
												try
												{
													// If the set lacks this property, the call throws
													// and the property is skipped.
													PropertyValueUnitPair pvup = pset.GetValueAndUnitAt(pset.PropertyNameToId(proper));
													if (this.section.IsValidValue(pvup.Value.ToString()) == true)
													{
														DisplayThemesObjValue coll1 = new DisplayThemesObjValue();
														coll1.PropSet = pset.PropertySetDefinitionName;
														coll1.PropName = proper;
														coll1.PropValue = pvup.Value.ToString();
														coll.Add(coll1);
													}			
												}
												catch (Exception)
												{}
											}
											try
											{
												// A matching property set with no valid values adds
												// nothing.
												if (coll.Count > 0)
												{
													// SortedList.Add throws on a duplicate key, and the
													// catch ignores it, so each combination appears once
													// and the first occurrence is kept.
													collDisplObj.Add(coll.GetObjectName(),coll);
												}
											}
											catch (Exception)
											{
											}			
										}
									}
									catch (Exception)
									{}
								}
							}
						}
						catch (Exception)
						{}
					}
				}
				catch (Exception)
				{
				}
				// Aborted because nothing was written; the collected values are plain strings that
				// stay valid afterwards.
				ta.Abort();
			}
		}
	}
}
