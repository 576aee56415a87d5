/*
 * Static helpers for reading catalog data held in a DataRecord's DataFields and for passing it on.
 * DataFieldToString and AddDataFieldToQuery switch on a field's CatalogDataType so that the
 * matching typed value is read. Most part getters find a single field by its Context. The string
 * getters go through getStringValue and throw BuildingException with eKeyNotFound when the field
 * is missing, while GetPartDomain, GetPartType and IsPartPlaceholder return a default instead.
 * GetPartGUID queries the catalog by part name rather than reading a record.
 */
using System;

// AutoCAD Core
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

// AEC Objects
using Autodesk.Aec.Building.ApplicationServices;
using Autodesk.Aec.Building.DatabaseServices;

namespace JalriTix.Cad.Ame.ContentEditor.MepUtilities
{
    public class DataUtilities
    {
        public DataUtilities()
        {
        }

        /// <summary>
        /// Formats the typed value chosen by the field's Type, so an eBoolean field holding true
        /// gives "True". Any type outside the five cases yields the name of the type itself rather
        /// than a value.
        /// </summary>
        public static string DataFieldToString(Autodesk.Aec.Building.ApplicationServices.DataField datafield)
        {
            string valuestr = "";
            switch (datafield.Type)
            {
                case CatalogDataType.eBoolean:
                    valuestr = datafield.ValueBoolean.ToString();
                    break;

                case CatalogDataType.eDouble:
                    valuestr = datafield.ValueDouble.ToString();
                    break;

                case CatalogDataType.eInteger:
                    valuestr = datafield.ValueInteger.ToString();
                    break;

                case CatalogDataType.eString:
                    valuestr = datafield.ValueString;
                    break;

                case CatalogDataType.eObjectId:
                    valuestr = datafield.ValueObjectId.ToString();
                    break;

                default:
                    valuestr = datafield.Type.ToString();
                    break;
            }
            return valuestr;
        }

        /// <summary>
        /// Adds a size parameter keyed by the field's Context and Index, carrying the value read
        /// through the accessor that matches its Type. Unlike DataFieldToString there is no
        /// eObjectId case, so ObjectId fields and any other type add the parameter without a value.
        /// </summary>
        public static void
        AddDataFieldToQuery(
            DataField datafield,
            ref DataQuery query
        )
        {
            switch (datafield.Type)
            {
                case CatalogDataType.eBoolean:
                    query.AddSizeParameter(datafield.Context, datafield.Index, datafield.ValueBoolean);
                    break;

                case CatalogDataType.eDouble:
                    query.AddSizeParameter(datafield.Context, datafield.Index, datafield.ValueDouble);
                    break;

                case CatalogDataType.eInteger:
                    query.AddSizeParameter(datafield.Context, datafield.Index, datafield.ValueInteger);
                    break;

                case CatalogDataType.eString:
                    query.AddSizeParameter(datafield.Context, datafield.Index, datafield.ValueString);
                    break;

                default:
                    query.AddSizeParameter(datafield.Context, datafield.Index);
                    break;
            }
        }

        /// <summary>
        /// Converts the string in the record's domain field to the Domain enum through
        /// Utility.GetEnumFromGlobalString; a record without that field gives kDomainNotSpecified.
        /// </summary>
        public static Domain GetPartDomain(DataRecord dataRecord)
        {
            Domain value = Domain.kDomainNotSpecified;
            DataField df = dataRecord.DataFields.FindByContext(Context.kContextDomain);
            if (df != null)
                value = (Domain)Utility.GetEnumFromGlobalString(df.ValueString, value.GetType());
            return value;
        }

        /// <summary>
        /// Same lookup as GetPartDomain, applied to the type field, yielding the AEC Type enum, or
        /// kTypeNotSpecified when the field is absent.
        /// </summary>
        public static Autodesk.Aec.Building.DatabaseServices.Type GetPartType(DataRecord dataRecord)
        {
            Autodesk.Aec.Building.DatabaseServices.Type value = Autodesk.Aec.Building.DatabaseServices.Type.kTypeNotSpecified;
            DataField df = dataRecord.DataFields.FindByContext(Context.kContextType);
            if (df != null)
                value = (Autodesk.Aec.Building.DatabaseServices.Type)Utility.GetEnumFromGlobalString(df.ValueString, value.GetType());
            return value;
        }

        /// <summary>
        /// Returns the part name string. When the record has no part name field, the
        /// BuildingException from getStringValue reaches the caller. The size name, description,
        /// catalog GUID, part GUID, basic table row id and subtype getters below follow the same
        /// pattern for their own contexts.
        /// </summary>
        public static string GetPartName(DataRecord dataRecord)
        {
            try
            {
                return getStringValue(dataRecord, Context.kContextPartName);
            }
            catch (BuildingException be)
            {
                throw be;
            }
        }

        public static string GetPartSizeName(DataRecord dataRecord)
        {
            try
            {
                return getStringValue(dataRecord, Context.kContextSizeName);
            }
            catch (BuildingException be)
            {
                throw be;
            }
        }

        public static string GetPartDescription(DataRecord dataRecord)
        {
            try
            {
                return getStringValue(dataRecord, Context.kContextDescription);
            }
            catch (BuildingException be)
            {
                throw be;
            }
        }

        public static string GetPartCatalogGuid(DataRecord dataRecord)
        {
            try
            {
                return getStringValue(dataRecord, Context.kContextCatalogGuid);
            }
            catch (BuildingException be)
            {
                throw be;
            }
        }

        public static string GetPartGuid(DataRecord dataRecord)
        {
            try
            {
                return getStringValue(dataRecord, Context.kContextPartGuid);
            }
            catch (BuildingException be)
            {
                throw be;
            }
        }

        /// <summary>
        /// Builds a query restricted to the HVAC domain and the given part name, then returns the
        /// Guid of the first part in the resulting list. It returns String.Empty when the list is
        /// null or empty, and with several matches only the first Guid is returned.
        /// </summary>
        public static string GetPartGUID(string partName)
        {
            DataQuery datasize = new DataQuery();
            datasize.Domain = Domain.kDomainHvac;
            datasize.PartName = partName;
            DataPartsList list = new CatalogManager().GetPartsList(datasize);
            if (list != null && list.DataParts.Count > 0)
            {
                return list.DataParts[0].Guid;
            }

            return String.Empty;
        }

        public static string GetPartBasicTableRowId(DataRecord dataRecord)
        {
            try
            {
                return getStringValue(dataRecord, Context.kContextBasicTableRowId);
            }
            catch (BuildingException be)
            {
                throw be;
            }
        }

        public static string GetPartSubType(DataRecord dataRecord)
        {
            try
            {
                return getStringValue(dataRecord, Context.kContextSubtype);
            }
            catch (BuildingException be)
            {
                throw be;
            }
        }

        /// <summary>
        /// Reads the Boolean of the kContextParameter field; a record without that field counts as
        /// not a placeholder.
        /// </summary>
        public static bool IsPartPlaceholder(DataRecord dataRecord)
        {
            bool placeh = false;
            DataField df = dataRecord.DataFields.FindByContext(Context.kContextParameter);
            if (df != null)
                placeh = df.ValueBoolean;
            else
                placeh = false;
            return placeh;
        }

        /// <summary>
        /// Shared lookup behind the string getters. A present but empty field gives an empty
        /// string, whereas a missing field throws BuildingException with eKeyNotFound instead of
        /// returning a default.
        /// </summary>
        private static string getStringValue(DataRecord record, Context eContext)
        {
            string value = "";
            DataField df = record.DataFields.FindByContext(eContext);
            if (df != null)
                value = df.ValueString;
            else
                throw new BuildingException(ErrorCode.eKeyNotFound);
            return value;
        }
    }
}
