/*
 * Interactive helpers that ask the user of the active AutoCAD document to pick one entity of a
 * required class and return its ObjectId. PromptForObject does the work: it fills in default
 * prompt and rejection texts, limits the pick to the given class, and maps a cancelled pick to
 * ObjectId.Null. The typed wrappers for ducts, flex ducts, duct fittings, pipes, flex pipes, pipe
 * fittings, electrical devices, panels and wires each supply a default prompt and their class with
 * exact matching, then delegate to PromptForObject.
 */
using System;

// AutoCAD Core
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

// AEC Objects
using Autodesk.Aec.Building.ApplicationServices;
using Autodesk.Aec.Building.DatabaseServices;
using Hvac = Autodesk.Aec.Building.Hvac.DatabaseServices;
using Piping = Autodesk.Aec.Building.Piping.DatabaseServices;
using Elec = Autodesk.Aec.Building.Elec.DatabaseServices;


namespace JalriTix.Cad.Ame.ContentEditor.MepUtilities
{
    public class PromptingUtilites
    {
        public PromptingUtilites()
        {
        }

        /// <summary>
        /// A null or empty prompt becomes "\nSelect object: ". An empty reject message is built
        /// from the full type name, so typeof(Hvac.Duct) gives "Object must be of type
        /// Autodesk.Aec.Building.Hvac.DatabaseServices.Duct". With exactMatch true, objects of
        /// classes derived from objType are rejected.
        /// </summary>
        public static ObjectId
        PromptForObject(
            string prompt,
            string rejectMessage,
            System.Type objType,
            bool exactMatch
        )
        {
            // Created with an empty message because the real prompt text is assigned just below.
            PromptEntityOptions promptEntityOptions1 = new PromptEntityOptions("");

            // Add Prompt
            if (prompt == null || prompt.Length == 0)
                promptEntityOptions1.Message = "\nSelect object: ";
            else
                promptEntityOptions1.Message = prompt;

            // Set rejection message
            if (rejectMessage == null || rejectMessage.Length == 0)
                promptEntityOptions1.SetRejectMessage(
                    "\nObject must be of type " +
                    objType.ToString());
            else
                promptEntityOptions1.SetRejectMessage(rejectMessage);

            // Add allowed class
            promptEntityOptions1.AddAllowedClass(objType, exactMatch);

            // Needs an active document, since the editor is taken from
            // DocumentManager.MdiActiveDocument.
            try
            {
                // Get the entity
                PromptEntityResult res =
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetEntity(promptEntityOptions1);

                // Only Cancel is mapped to ObjectId.Null; any other status returns whatever
                // ObjectId the result holds.
                if (res.Status == PromptStatus.Cancel)
                    return ObjectId.Null;

                return res.ObjectId;
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        /// <summary>
        /// Unlike PromptForObject, the prompt must not be null here, because its Length is read
        /// first. An empty prompt gets a duct-specific default, and the empty reject message lets
        /// PromptForObject build one from the Duct type.
        /// </summary>
        public static ObjectId
        PromptForDuct(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect duct: ";

                return PromptForObject(prompt, "", typeof(Hvac.Duct), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        /// <summary>
        /// Same pattern as PromptForDuct, for the DuctFlex class.
        /// </summary>
        public static ObjectId PromptForFlexDuct(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect flex duct: ";

                return PromptForObject(prompt, "", typeof(Hvac.DuctFlex), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        public static ObjectId PromptForDuctFitting(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect duct fitting: ";

                return PromptForObject(prompt, "", typeof(Hvac.DuctFitting), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        /// <summary>
        /// Same pattern as PromptForDuct, for the Pipe class from the piping namespace.
        /// </summary>
        public static ObjectId PromptForPipe(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect pipe: ";

                return PromptForObject(prompt, "", typeof(Piping.Pipe), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        public static ObjectId PromptForPipeFlex(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect flex pipe: ";

                return PromptForObject(prompt, "", typeof(Piping.PipeFlex), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        public static ObjectId PromptForPipeFitting(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect pipe fitting: ";

                return PromptForObject(prompt, "", typeof(Piping.PipeFitting), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        /// <summary>
        /// Same pattern as PromptForDuct, for the Device class from the electrical namespace.
        /// </summary>
        public static ObjectId PromptForDevice(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect device: ";

                return PromptForObject(prompt, "", typeof(Elec.Device), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        public static ObjectId PromptForPanel(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect panele: ";

                return PromptForObject(prompt, "", typeof(Elec.Panel), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }

        public static ObjectId PromptForWire(string prompt)
        {
            try
            {
                if (prompt.Length == 0)
                    prompt = "\nSelect wire: ";

                return PromptForObject(prompt, "", typeof(Elec.Wire), true);
            }
            catch (SystemException se)
            {
                throw se;
            }
        }
    }
}
