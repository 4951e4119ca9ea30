/*
 * Sorts incoming name/value pairs into property dictionaries by a five-character key prefix, then
 * writes three of those dictionaries into a table. Keys shorter than five characters, keys
 * starting with two underscores and blank values are skipped. Entries under "cccf_", "cccd_" and
 * "cccf+" go through CheckFormValue and are stored as flat strings. Entries under "gues_" instead
 * build a nested tree in GuestProperties, where each node holds its parsed values plus a "Source"
 * dictionary of children. After the scan, the ControlFactory, Added and Custom dictionaries are
 * passed to LoadTableData in that order; the guest tree is not.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Collections.Specialized;
using Esnek.BLL;

namespace Esnek.Web
{
    public partial class InitializerModule: IHttpModule
    {
        private void LoadProperties(DataTable dtContent, ObjectTypes objectType, bool isFormData, NameValueCollection nameValues, Dictionary<string, string> CustomProperties, Dictionary<string, string> ControlFactoryProperties, Dictionary<string, string> AddedProperties, Dictionary<string, object> GuestProperties)
        {
            for (int f = 0; f < nameValues.Keys.Count; f++)
            {
                // The length check keeps the later Substring(5) and Substring(0, 5) calls in
                // range; a key of exactly five characters gives an empty property name.
                if (string.IsNullOrEmpty(nameValues.Keys[f]) || nameValues.Keys[f].Length < 5 || nameValues.Keys[f].StartsWith("__"))
                    continue;
                // The trimmed value is used only for the blank check and for "gues_" parsing; the
                // other cases pass the untrimmed value to CheckFormValue.
                string value = nameValues[nameValues.Keys[f]].Trim();
                if (value == "")
                    continue;

                string propertyName = nameValues.Keys[f].Substring(5);

                switch (nameValues.Keys[f].Substring(0, 5))
                {
                    case "cccf_":
                        string customValue = CheckFormValue(nameValues[nameValues.Keys[f]], isFormData);
                        // For form data the name is qualified, so "cccf_Color" is stored as
                        // "CustomProperties.Color"; otherwise it stays "Color". Indexer assignment
                        // means a repeated name keeps the last value.
                        if (isFormData)
                            propertyName = "CustomProperties." + propertyName;
                        CustomProperties[propertyName] = customValue;
                        break;
                    case "cccd_":
                        if (isFormData)
                            propertyName = "ControlFactory." + propertyName;
                        ControlFactoryProperties[propertyName] = CheckFormValue(nameValues[nameValues.Keys[f]], isFormData);
                        break;
                    case "cccf+":
                        // Unlike the two cases above, this prefix is added whether or not the
                        // input is form data.
                        AddedProperties["CustomCompanyField." + propertyName] = CheckFormValue(nameValues[nameValues.Keys[f]], isFormData);
                        break;
                    case "gues_":
                        string propertyKey = nameValues.Keys[f];
                        // Segment 0 is the prefixed head and is skipped, so "gues_x-Order-Line"
                        // walks "Order", then "Line", one tree level each.
                        string[] propertyKeys = propertyKey.Split('-');
                        Dictionary<string, object> dataItems = GuestProperties;

                        for (int i = 1; i < propertyKeys.Length; i++)
                        {
                            string segment = propertyKeys[i];
                            
                            // An existing intermediate node is entered through its "Source" child
                            // without changing its values; the final segment always falls through
                            // so its value is parsed.
                            if(dataItems.ContainsKey(segment) && i != propertyKeys.Length -1)
                            {
                                dataItems = (dataItems[segment] as Dictionary<string, object>)["Source"] as Dictionary<string, object>;
                                continue;
                            }

                            Dictionary<string, object> lastDataProperty;
                            if (dataItems.ContainsKey(segment))
                                lastDataProperty = dataItems[segment] as Dictionary<string, object>;
                            else
                                lastDataProperty = new Dictionary<string, object>();


                            if (i == propertyKeys.Length - 1)
                            {
                                // A leading bracketed name before the first colon loses its
                                // brackets, so "[Field]:a=1" becomes "Field:a=1".
                                if (value.StartsWith("[") && value.Contains(":"))
                                {
                                    string property = value.Substring(0, value.IndexOf(":")); // [DataField] : value , value
                                    if (property != string.Empty)
                                    {
                                        string key = property;
                                        property = property.Replace("[", "").Replace("]", "");

                                        value = value.Replace(key, property);
                                    }
                                }

                                // A "name=value" piece sets that name; a bare piece sets "Value",
                                // and the last bare piece wins. Pieces with more than one '=' are
                                // dropped, so "a=1,b,c=2=3" yields a = "1" and Value = "b".
                                string[] datas = value.Split(',');
                                foreach (string data in datas)
                                {
                                    string[] keypair = data.Split('=');
                                    if (keypair.Length == 2)
                                    {
                                        // A repeated name within one value keeps its last entry.
                                        lastDataProperty[keypair[0]] = keypair[1].Replace("[", "").Replace("]", "");
                                    }
                                    else if (keypair.Length == 1)
                                    {
                                        lastDataProperty["Value"] = keypair[0].Trim().Replace("[", "").Replace("]", "");
                                    }
                                }
                            }

                            // Nodes built here always get a "Source" child, so an existing node is
                            // descended into rather than added again. A new node is linked under
                            // its segment, and the walk continues in its empty Source.
                            if (lastDataProperty.ContainsKey("Source"))
                                dataItems = lastDataProperty["Source"] as Dictionary<string, object>;
                            else
                            {
                                Dictionary<string, object> sourceItems = new Dictionary<string, object>();
                                lastDataProperty.Add("Source", sourceItems);
                                dataItems.Add(segment, lastDataProperty);
                                dataItems = sourceItems;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // The tables are loaded in this order: ControlFactory, then Added with the form flag
            // always true, then Custom.
            foreach (var keyValue in ControlFactoryProperties.Keys)
            {
                LoadTableData(dtContent, ControlFactoryProperties[keyValue], keyValue, isFormData, false, objectType);
            }

            foreach (var keyValue in AddedProperties.Keys)
            {
                LoadTableData(dtContent, AddedProperties[keyValue], keyValue, true, false, objectType);
            }

            foreach (var keyValue in CustomProperties.Keys)
            {
                LoadTableData(dtContent, CustomProperties[keyValue], keyValue, isFormData, false, objectType);
            }
        }
    }
}
