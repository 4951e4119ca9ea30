/*
 * Builds SQL text from page paths and property rows, runs it through HDBAccess, and turns the
 * stored property rows into typed values. The page methods first strip the PAGE_NAME suffix from
 * the paths they are given. They then build path patterns or cumulative breadcrumb paths and pick
 * a directory prefix from ViewMode. The result is formatted into a command template from
 * Constants. Both LoadProperties overloads use ConvertCustomProperty to turn each row into a
 * value, either on an IObjectType or in a dictionary. Text values go through EscapeSqlValue before
 * they are formatted into SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Esnek.BLL;
using Esnek.DAL;
using HtmlAgilityPack;
using SubSonic.Query;

namespace Esnek.DAL
{
	public partial class ContentDataAccess
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetBreadcrumbs(string RootPage, string CurrentPage, ViewMode ViewMode)
        {
            string sRootPage;
            string sSubPage;
            string sTransformedLink;
            string[] sSubPages;
            string sBreadcrumb;
            List<string> listBreadcrumbs;
            string sPq, sBreadcrumbList;
            DataTable dataRes;
            bool bFlag;
            string sPagePathNoRoot;
            int counter;

            sRootPage = RootPage;
            // The PAGE_NAME suffix is removed from both paths so that the root can be found inside
            // the current page path by a plain substring search.
            bFlag = !sRootPage.EndsWith(Constants.PAGE_NAME);
            if (bFlag == false)
            {
                sRootPage = sRootPage.Substring(0, sRootPage.Length - Constants.PAGE_NAME.Length);
            }

            sPagePathNoRoot = CurrentPage;
            bFlag = !sPagePathNoRoot.EndsWith(Constants.PAGE_NAME);
            if (bFlag == false)
            {
                sPagePathNoRoot = sPagePathNoRoot.Substring(0, sPagePathNoRoot.Length - Constants.PAGE_NAME.Length);
            }

            // A current page outside the root yields null rather than an empty table.
            bFlag = sPagePathNoRoot.IndexOf(sRootPage) < 0;
            if (bFlag == true)
            {
                return null;
            }

            // Everything up to the end of the first occurrence of the root is dropped. The renamed
            // root is then put back in front, so the split below starts with the root segment.
            sPagePathNoRoot = sPagePathNoRoot.Remove(0, sPagePathNoRoot.IndexOf(sRootPage) + sRootPage.Length);

            sRootPage = sRootPage.Replace(Constants.BREADCRUMB_ROOT_OLD_VALUE, Constants.BREADCRUMB_ROOT_NEW_VALUE);
            sPagePathNoRoot = sRootPage + sPagePathNoRoot;

            // RemoveEmptyEntries drops the empty pieces from leading, trailing or doubled slashes.
            sSubPages = sPagePathNoRoot.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            sBreadcrumb = string.Empty;
            listBreadcrumbs = new List<string>();

            counter = 0;
            bFlag = counter < sSubPages.Length;
            while (bFlag == true)
            {
                sSubPage = sSubPages[counter];
                sTransformedLink = sSubPage.Replace(Constants.BREADCRUMB_SEGMENT_OLD_VALUE, Constants.BREADCRUMB_SEGMENT_NEW_VALUE);

                // Each segment is appended to the running path, so the list holds cumulative
                // paths. For segments a, b and c it holds SLASH+a, then SLASH+a+SLASH+b, then
                // SLASH+a+SLASH+b+SLASH+c. A segment that already starts with SLASH is not given a
                // second one.
                sBreadcrumb = sBreadcrumb + (sTransformedLink.StartsWith(Constants.SLASH) ? sTransformedLink : Constants.SLASH + sTransformedLink);
                listBreadcrumbs.Add(sBreadcrumb);

                counter++;
                bFlag = counter < sSubPages.Length;
            }

            sBreadcrumbList = string.Empty;
            foreach (var oItem in listBreadcrumbs)
            {
                sBreadcrumbList = sBreadcrumbList + Constants.BREADCRUMB_ITEM_PREFIX + EscapeSqlValue(oItem) + Constants.BREADCRUMB_ITEM_SUFFIX;
            }

            // The last few characters are cut, as many as the separator is long. If no segments
            // were found the list is empty, the length passed to Substring is negative, and
            // Substring throws ArgumentOutOfRangeException.
            sBreadcrumbList = sBreadcrumbList.Substring(0, sBreadcrumbList.Length - Constants.BREADCRUMB_ITEM_SEPARATOR.Length); // Cut last separator

            // Published mode uses no directory prefix, and every other mode reads under
            // PAGES_DIRECTORY_NAME. This prefix fills the first placeholder of the template.
            if (ViewMode == ViewMode.Published)
            {
                sPq = "";
            }
            else
            {
                sPq = Constants.PAGES_DIRECTORY_NAME + Constants.SLASH;
            }

            var query = string.Format(Constants.GET_BREADCRUMBS_COMMAND_TEMPLATE, sPq, sBreadcrumbList);

            dataRes = HDBAccess.GetDataTable(query);

            return dataRes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable GetSubpageListItems(string RootPage, int DepthLevel, ViewMode ViewMode)
        {
            string sRootPath;
            string sPath;
            string sPagePath;
            int nLevel;
            string sQ;
            DataTable dataRes;
            bool bFlag;

            bFlag = (ViewMode == ViewMode.Published);
            if (bFlag == true)
            {
                sRootPath = "";
            }
            else
            {
                sRootPath = Constants.PAGES_DIRECTORY_NAME + Constants.SLASH;
            }

            // A null or empty root means the store root.
            bFlag = !(String.IsNullOrEmpty(RootPage));
            if (bFlag == false)
            {
                RootPage = Constants.STORE_ROOT_PATH;
            }

            bFlag = RootPage.EndsWith(Constants.PAGE_NAME);
            if (bFlag == true)
            {
                RootPage = RootPage.Substring(0, RootPage.Length - Constants.PAGE_NAME.Length);
            }

            // The store root gets no SLASH added before the wildcard, while any other root does,
            // so the pattern matches pages below the root.
            sPath = (RootPage == Constants.STORE_ROOT_PATH) ? RootPage : (RootPage + Constants.SLASH);
            sPath = sPath + Constants.PATH_WILDCARD;

            sPagePath = sPath;
            // A DepthLevel of zero or less leaves sPagePath equal to sPath. Each level above that
            // appends one PATH_LEVEL_WILDCARD, so a DepthLevel of 2 gives sPath followed by two
            // level wildcards.
            nLevel = 0;
            bFlag = nLevel < DepthLevel;
            while (bFlag == true)
            {
                nLevel++;
                sPagePath = sPagePath + Constants.PATH_LEVEL_WILDCARD;
                bFlag = nLevel < DepthLevel;
            }

            // Both patterns go through EscapeSqlValue, so single quotes inside them are doubled
            // before formatting.
            sQ = String.Format(Constants.SELECT_SUB_PAGES_COMMAND_BASE, sRootPath, EscapeSqlValue(sPath), EscapeSqlValue(sPagePath));

            dataRes = HDBAccess.GetDataTable(sQ);

            return dataRes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<DataRow> GetListItems(string RootPage, string PartType, string[] PropertyNames, ViewMode ViewMode)
        {
            string sRootPath;
            
            string sPath;
            string sQ;

            sRootPath = String.Empty;

            // Like the other page queries, only Published mode leaves the directory prefix empty.
            bool bFlag = (ViewMode == ViewMode.Published);
            if (bFlag == false)
            {
                sRootPath = Constants.PAGES_DIRECTORY_NAME + Constants.SLASH;
            }

            //* Remove extension, because of page selection support
            bFlag = !String.IsNullOrEmpty(RootPage);
            if (bFlag == false)
            {
                RootPage = Constants.STORE_ROOT_PATH;
            }

            bFlag = RootPage.EndsWith(Constants.PAGE_NAME);
            if (bFlag == true)
            {
                RootPage = RootPage.Substring(0, RootPage.Length - Constants.PAGE_NAME.Length);
            }
            
            sPath = RootPage;
            // The path pattern is built the same way as in GetSubpageListItems: no SLASH after the
            // store root, and then the wildcard.
            sPath = (sPath == Constants.STORE_ROOT_PATH) ? sPath : (sPath + Constants.SLASH);

            sPath += Constants.PATH_WILDCARD;
            sQ = string.Format(Constants.GET_LIST_ITEMS_SPECIFIC_TEMPLATE, sRootPath, sPath);

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T LoadProperties<T>(T Object, DataRow[] DBProperties) where T : IObjectType
        {
            string sPropertyName;
            object vProperyValue;

            Type oType;
            PropertyInfo objProp;

            // A null row array returns the object unchanged.
            if (DBProperties == null)
            {
                return Object;
            }
            oType = Object.GetType();

            foreach (DataRow oItem in DBProperties)
            {
                // A row is used only when its owner column equals its public id column, and all
                // other rows are skipped.
                if (!oItem[Constants.PROPERTY_OWNER_COLUMN_NAME].Equals(oItem[Constants.PROPERTY_PUBLIC_ID_COLUMN_NAME]))
                {
                    continue;
                }

                vProperyValue = ConvertCustomProperty(oItem, out sPropertyName);

                // Only names that match a public property on the runtime type are applied, and
                // rows with no matching property are ignored. When the same name appears more than
                // once, the later row overwrites both the value and the entry in PropertyIDs.
                objProp = oType.GetProperty(sPropertyName);
                if (objProp != null)
                {
                    Object.PropertyIDs[sPropertyName] = Convert.ToInt32(oItem[Constants.PROPERTY_ID_COLUMN_NAME]);
                    objProp.SetValue(Object, vProperyValue, null);
                }
            }

            return Object;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> LoadProperties(DataRow[] DBProperties, out Dictionary<string, int> PropertyIDs)
        {
            string sPropertyName;
            object vProperyValue;
            // PropertyIDs is always assigned a new dictionary, even when DBProperties is null, so
            // callers can read the out value without checking it.
            PropertyIDs = new Dictionary<string, int>();
            Dictionary<string, object> propValues;

            propValues = new Dictionary<string, object>();

            if (DBProperties == null)
            {
                return propValues;
            }
            
            foreach (DataRow oItem in DBProperties)
            {
                if (!oItem[Constants.PROPERTY_OWNER_COLUMN_NAME].Equals(oItem[Constants.PROPERTY_PUBLIC_ID_COLUMN_NAME]))
                {
                    continue;
                }

                vProperyValue = ConvertCustomProperty(oItem, out sPropertyName);
                // Duplicate property names keep the value and ID from the last matching row.
                propValues[sPropertyName] = vProperyValue;
                PropertyIDs[sPropertyName] = Convert.ToInt32(oItem[Constants.PROPERTY_ID_COLUMN_NAME]);
            }

            return propValues;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertCustomProperty(DataRow CustomProperty, out string PropertyName)
        {
            string sType;
            string sProperyValue;
            object propValue;
            Type oType;
            TypeCode propCTypeCode;

            // PropertyName is set before any conversion, so it holds the row's name column in
            // every path through this method.
            PropertyName = CustomProperty[Constants.PROPERTY_NAME_COLUMN_NAME].ToString();

            sType = CustomProperty[Constants.PROPERTY_TYPE_COLUMN_NAME].ToString();
            sProperyValue = CustomProperty[Constants.PROPERTY_VALUE_COLUMN_NAME].ToString();

            // Enum.IsDefined with a string is case-sensitive, so only an exact TypeCode member
            // name such as Int32 takes this branch.
            if (Enum.IsDefined(typeof(TypeCode), sType) == true)
            {
                if (sProperyValue != string.Empty)
                {
                    propCTypeCode = (TypeCode)Enum.Parse(typeof(TypeCode), sType, true);

                    // Convert.ChangeType parses the text with the current culture, and text that
                    // does not fit the type throws.
                    propValue = Convert.ChangeType(sProperyValue, propCTypeCode);
                }
                else
                {
                    // An empty value yields the type's default: a new instance for a value type,
                    // such as 0 for Int32, and null for a reference type. If the prefixed name
                    // does not resolve, oType is null and the next line throws.
                    oType = Type.GetType(Constants.SYSTEM_TYPE_PREFIX_NAME + sType);
                    if (oType.IsValueType == true)
                    {
                        propValue = Activator.CreateInstance(oType);
                    }
                    else
                    {
                        propValue = null;
                    }
                }

                return propValue;
            }

            // Names that are not TypeCode members are looked up with PROPERTY_TYPE_PREFIX_NAME in
            // front.
            oType = Type.GetType(Constants.PROPERTY_TYPE_PREFIX_NAME + sType);
            if (oType.IsEnum == true)
            {
                // Enum.Parse here is case-sensitive and throws on text that names no member.
                propValue = Enum.Parse(oType, sProperyValue);
            }
            else
            {
                // The constructors are tried in a fixed order: one taking a string, then one
                // taking the whole DataRow, then a parameterless one, which gets no data from the
                // row.
                if (oType.GetConstructor(new Type[] { typeof(string) }) != null)
                {
                    propValue = Activator.CreateInstance(oType, sProperyValue);
                }
                else if (oType.GetConstructor(new Type[] { typeof(DataRow) }) != null)
                {
                    propValue = Activator.CreateInstance(oType, CustomProperty);
                }
                else
                {
                    propValue = Activator.CreateInstance(oType);
                }
            }

            return propValue;
        }

        //** Add Object
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string AddObject(ObjectTypes ObjectType, string OwnerID, string ContainerID)
        {
            string query;
            string sObjectID;
            string sTableName;

            sObjectID = string.Empty;
            sTableName = GetTableName(ObjectType);

            // A non-null owner needs one command, which returns the new ID.
            if (OwnerID != null)
            {
                query = string.Format(Constants.ADD_INSTANCE_COMMAND_TEMPLATE, GetTableName(ObjectType), ObjectType.ToString(), EscapeSqlValue(OwnerID), EscapeSqlValue(ContainerID));
                sObjectID = HDBAccess.GetCommandScalarString(query.ToString());
            }
            else
            {
                // A root instance is inserted first. The ID it returns is needed to set its owner
                // in the second command, so the order of these two commands cannot change.
                query = string.Format(Constants.ADD_ROOT_INSTANCE_COMMAND_TEMPLATE, sTableName, ObjectType.ToString(), EscapeSqlValue(ContainerID));
                sObjectID = HDBAccess.GetCommandScalarString(query);

                HDBAccess.ExecuteCommand(string.Format(Constants.SET_ROOT_OWNER_COMMAND_TEMPLATE, sTableName, sObjectID));
            }

            return sObjectID;
        }

        private static string EscapeSqlValue(string Value)
        {
            // Null passes through unchanged, and string.Format writes a null argument as empty
            // text.
            if (Value == null)
            {
                return null;
            }

            // Each single quote is doubled so that it stays inside a quoted SQL literal, and no
            // other character is changed.
            return Value.Replace("'", "''");
        }
	}
}
