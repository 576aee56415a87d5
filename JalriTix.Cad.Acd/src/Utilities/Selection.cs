/*
 * Gathers entity ids for a command: it uses the pickfirst (implied) selection when there is one,
 * and otherwise prompts the user. Ids can be filtered by AllowedClasses, where a type matches
 * exactly or by derivation. Set the messages and the allowed classes before calling
 * CollectObjectIDs. Results accumulate in ObjectIDs, which is never cleared, so repeated calls on
 * one instance add to earlier results.
 */
using System;
using System.Collections;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;

namespace JalriTix.Cad.Acd.Utilities
{
    public class Selection
    {
        private ObjectIdCollection _aObIDs;
        /// <summary>
        /// Keys are System.Type objects, and only the keys are read. An empty table means every
        /// selected object is accepted.
        /// </summary>
        private Hashtable _hAllowedClasses;
        public Hashtable AllowedClasses {
            get {
                return _hAllowedClasses;
            }
            set {
                _hAllowedClasses = value;
            }
        }

        /// <summary>
        /// Returns the same collection instance each time, holding every id gathered so far.
        /// </summary>
        public ObjectIdCollection ObjectIDs {
            get {
                return _aObIDs;
            }
        }

        private string _sAddMessage = "Select objects";
        private string _sRemoveMessage = "Remove objects";

        public Selection()
        {
            _aObIDs = new ObjectIdCollection();
            _hAllowedClasses = new Hashtable();
        }


        public string AddMessage {
            get {
                return _sAddMessage;
            }
            set {
                _sAddMessage = value;
            }
        }

        public string RemoveMessage {
            get {
                return _sRemoveMessage;
            }
            set {
                _sRemoveMessage = value;
            }
        }

        /// <summary>
        /// collects the ids of the selected objects of the 
        /// allowed classes, optionally as a single selection
        /// </summary>
        public bool CollectObjectIDs(bool single)
        {
            bool bOK = false;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // return a value of type PromptSelectionResult
            // using the SelectImplied method   
            PromptSelectionResult selectionResult = ed.SelectImplied();

            // An existing implied selection is used as it stands, so the prompt messages and the
            // single flag have no effect on it.
            if (selectionResult.Status == PromptStatus.OK)
            {
                ObjectId[] idarray = selectionResult.Value.GetObjectIds();
                // use that selection
                bOK = GetIDs(ref bOK, ref idarray);
            }
            else
            {                
                PromptSelectionOptions opts = new PromptSelectionOptions();
                opts.MessageForAdding = _sAddMessage;
                opts.MessageForRemoval = _sRemoveMessage;
                // Only objects in the current space can be picked, and each object is returned at
                // most once.
                opts.RejectObjectsFromNonCurrentSpace = true;
                opts.AllowDuplicates = false;

                if (single)
                {
                    opts.SingleOnly = true;
                }


                PromptSelectionResult selectionResult2 = ed.GetSelection(opts);
                if(selectionResult2.Status == PromptStatus.OK)
                {
                    ObjectId[] idarray = selectionResult2.Value.GetObjectIds();
                    bOK = GetIDs(ref bOK, ref idarray);
                }
            
            }
            return bOK;
        }

        /// <summary>
        /// bOK becomes true as soon as the array holds any id, even if the filter rejects all of
        /// them, so true does not mean ObjectIDs is non-empty.
        /// </summary>
        private bool GetIDs(ref bool bOK, ref ObjectId[] aIDs)
        {
            //Start a transaction
            TransactionManager tm = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager;
            // The transaction exists only so entities can be opened for their type. It is aborted
            // at the end because nothing is written.
            Transaction tr = tm.StartTransaction();
            
            

            foreach (ObjectId oid in aIDs)
            {                
                if (_hAllowedClasses.Count > 0)
                {                    
                    //Open the selected object for read
                    Entity acEnt = (Entity)tm.GetObject(oid, OpenMode.ForRead, false);
                
                    // Exact type lookup first. For example, with Curve allowed, a Line fails this
                    // test but passes the IsAssignableFrom loop below.
                    if (_hAllowedClasses.ContainsKey(acEnt.GetType()))
                    {
                        _aObIDs.Add(oid);
                    }
                    else
                    {
                        bool found = false;
                        foreach (Type tt in _hAllowedClasses.Keys)
                        {                            
                            // found becomes true when the entity's own type derives from an
                            // allowed type.
                            if (tt.IsAssignableFrom(acEnt.GetType()))
	                        {
                                found = true;
                                break;
	                        }
                        }
                        if (found)
                        {
                            _aObIDs.Add(oid);
                        }
                    }

                   
                }
                else
                {
                    _aObIDs.Add(oid);
                }
                bOK = true;
            }

            // The count covers the whole collection, including ids from earlier calls.
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(string.Format("{0} valid objects in selectionset.\n", _aObIDs.Count));

            tr.Abort();

            return bOK;
        }
    }
}
