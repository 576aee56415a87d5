using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace JalriTix.Cad.Aca.Fm {
	using Acd = Autodesk.AutoCAD.DatabaseServices;

	public partial class BlockFMTools {
		/// <summary>
		/// Lets the user pick a text and writes its contents into the property ("Set:Property") of the space
		/// </summary>
		/// <param name="trans">The running transaction</param>
		/// <param name="ed">The active editor</param>
		/// <param name="space">The space that gets the value</param>
		/// <param name="message">Prompt for the text</param>
		/// <param name="psetname">The property set and property name, separated by ':'</param>
		private static void GetValueFromTextForPset(Acd.Transaction trans, Editor ed, DBObject space, string message, string psetname) {
			PromptEntityOptions textOption = new PromptEntityOptions("\n" + message);
			textOption.AllowNone = false;
			textOption.SetRejectMessage("Kein Text gewählt !");
			textOption.AddAllowedClass(typeof (DBText), true);
			textOption.AddAllowedClass(typeof (MText), true);

			PromptEntityResult textResult = ed.GetEntity(textOption);
			if (textResult.Status != PromptStatus.OK) {
				return;
			}
			Acd.Entity text = trans.GetObject(textResult.ObjectId, Acd.OpenMode.ForRead) as Acd.Entity;
			string value = text is DBText ? ((DBText)text).TextString : ((MText)text).Contents;
			SetPsetFromItem(space, psetname, value.Trim());
		}
	}
}
