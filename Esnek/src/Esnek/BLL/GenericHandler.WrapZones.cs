/*
 * Reads a numbered series of zone descriptions from the query string, brings each listed existing
 * zone's stored styles, CSS class and skin in line with the submitted values, then creates one new
 * zone in the first listed zone's place and makes every listed zone its child. Entry 0 describes
 * the new wrapping zone. Entries 1 onward name existing zones loaded through contentAccess. Every
 * style is updated and the highest level value collected before the wrapper is built. The children
 * are re-owned only after AddZone, using the wrapper's ID.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Collections.Specialized;

namespace Esnek.BLL
{
    public partial class GenericHandler : IHttpHandler, IObjectHandler
    {
        public void WrapZones(HttpContext context)
        {
            // Returns at once, writing no response, when this flag is set.
            if (Sabit.Values.Flag(432)) return;

            Int32 index = 0;
            List<ZoneItem> items = new List<ZoneItem>();
            NameValueCollection query = context.Request.QueryString;

            #region Fill Items
            // Reading stops at the first index with no parameter, so entries must be numbered
            // without gaps from 0; parameters 0, 1 and 3 yield only two items.
            while (query[Sabit.Values.Text(150926) + index.ToString()] != null)
            {
                // The entry value is a comma-separated list of pairs, each written as key_value.
                string[] pairs = query[Sabit.Values.Text(150866) + index.ToString()].Split(',');

                string zoneId = null;
                string cssClass = null;
                string width = null;
                string height = null;
                string margin = null;
                string padding = null;
                string skin = null;

                foreach (string pair in pairs)
                {
                    // Only the part before the first underscore is the key and arr[1] is the
                    // value; text after a second underscore is dropped.
                    string[] arr = pair.Split('_');
                    string key = arr[0];

                    #region Set Dictionary Object
                    // The seven-key lookup is built on first use and kept in Cache.ZoneKeys, so
                    // later pairs and later requests reuse it.
                    if (Cache.ZoneKeys == null)
                    {
                        Dictionary<string, int> zoneKeys = new Dictionary<string, int>(7);

                        zoneKeys.Add(Sabit.Values.Text(150874), 0);
                        zoneKeys.Add(Sabit.Values.Text(150882), 1);
                        zoneKeys.Add(Sabit.Values.Text(150888), 2);
                        zoneKeys.Add(Sabit.Values.Text(150896), 3);
                        zoneKeys.Add(Sabit.Values.Text(150904), 4);
                        zoneKeys.Add(Sabit.Values.Text(150912), 5);
                        zoneKeys.Add(Sabit.Values.Text(150920), 6);

                        Cache.ZoneKeys = zoneKeys;
                    }
                    #endregion

                    Int32 position;
                    // Unknown keys are skipped, and a repeated key overwrites the earlier value,
                    // so the last one wins.
                    if (!Cache.ZoneKeys.TryGetValue(key, out position)) continue;

                    // Each position matches the order in which the keys were added to the lookup.
                    switch (position)
                    {
                        case 0:
                            zoneId = arr[1];
                            break;

                        case 1:
                            cssClass = arr[1];
                            break;

                        case 2:
                            width = arr[1];
                            break;

                        case 3:
                            height = arr[1];
                            break;

                        case 4:
                            margin = arr[1];
                            break;

                        case 5:
                            padding = arr[1];
                            break;

                        case 6:
                            skin = arr[1];
                            break;
                    }
                }

                Zone zone;
                // Entry 0 gets a blank Zone because it describes the wrapper still to be created;
                // each later entry loads the stored zone named by its zoneId pair.
                if (index <= 0)
                    zone = new Zone();
                else
                    zone = contentAccess.GetZone(zoneId);

                // Any field whose key never appeared in the pairs stays null.
                items.Add(new ZoneItem
                {
                    Zone = zone,
                    Width = width,
                    Height = height,
                    Margin = margin,
                    Padding = padding,
                    CssClass = cssClass,
                    Skin = skin
                });

                index++;
            }
            #endregion

            #region Update Zones
            // Holds the largest parsed value of one style across all child zones; TryParse yields
            // 0 for unparsable text, so such values never raise it.
            Int32 maxLevel = 0;
            // Starts at 1 so the wrapper entry, which has no stored styles yet, is skipped.
            for (index = 1; index < items.Count; index++)
            {
                ZoneItem item = items[index];

                // These flags record which of the four size styles already exist, so the missing
                // ones can be added after the scan.
                bool hasWidth = false;
                bool hasHeight = false;
                bool hasMargin = false;
                bool hasPadding = false;

                foreach (CssStyles cs in item.Zone.CssStyles.Controls)
                {
                    if (cs.StyleName == Sabit.Values.Text(150934))
                    {
                        hasWidth = true;
                        // An existing style is rewritten only when its stored value differs from
                        // the submitted one.
                        if (cs.StyleValue != item.Width)
                            contentAccess.UpdateControlFactoryProperty(cs.ID, Sabit.Values.Text(150958), item.Width);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(150982))
                    {
                        hasHeight = true;
                        if (cs.StyleValue != item.Height)
                            contentAccess.UpdateControlFactoryProperty(cs.ID, Sabit.Values.Text(151012), item.Height);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151036))
                    {
                        hasMargin = true;
                        if (cs.StyleValue != item.Margin)
                            contentAccess.UpdateControlFactoryProperty(cs.ID, Sabit.Values.Text(151062), item.Margin);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151086))
                    {
                        hasPadding = true;
                        if (cs.StyleValue != item.Padding)
                            contentAccess.UpdateControlFactoryProperty(cs.ID, Sabit.Values.Text(151114), item.Padding);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151138) && item.CssClass != string.Empty && item.CssClass != Sabit.Values.Text(151152))
                    {
                        // This style entry is removed when a class is submitted that is neither
                        // empty nor the excluded text.
                        contentAccess.RemoveControlFactoryProperty(cs.ID);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151158) && item.Skin != string.Empty)
                    {
                        // A submitted non-empty skin removes this style entry as well.
                        contentAccess.RemoveControlFactoryProperty(cs.ID);
                    }
                    else if (cs.StyleName == Sabit.Values.Text(151182))
                    {
                        int level = 0;
                        int.TryParse(cs.StyleValue, out level);
                        if (level > maxLevel) maxLevel = level;
                    }
                }

                // A style is added only when the zone had none and the submitted value differs
                // from this comparison text.
                if (!hasWidth && item.Width != Sabit.Values.Text(151200))
                    contentAccess.AddCssStyle(item.Zone, item.Zone.CssStyles.ID, Sabit.Values.Text(151206), item.Width);

                if (!hasHeight && item.Height != Sabit.Values.Text(151230))
                    contentAccess.AddCssStyle(item.Zone, item.Zone.CssStyles.ID, Sabit.Values.Text(151236), item.Height);

                if (!hasMargin && item.Margin != Sabit.Values.Text(151266))
                    contentAccess.AddCssStyle(item.Zone, item.Zone.CssStyles.ID, Sabit.Values.Text(151272), item.Margin);

                if (!hasPadding && item.Padding != Sabit.Values.Text(151298))
                    contentAccess.AddCssStyle(item.Zone, item.Zone.CssStyles.ID, Sabit.Values.Text(151304), item.Padding);

                // The stored class is compared with the submitted class plus a suffix. It is
                // rewritten only when they differ and the submitted class is neither the excluded
                // text nor empty.
                if (Convert.ToString(item.Zone.CssClass) != item.CssClass + Sabit.Values.Text(151332) && item.CssClass != Sabit.Values.Text(151340) && item.CssClass != string.Empty)
                    contentAccess.UpdateObjectProperty(item.Zone.ID, Sabit.Values.Text(151346), Sabit.Values.Text(151360) + item.CssClass, ObjectTypes.Zone);

                if (Convert.ToString(item.Zone.Skin) != item.Skin && item.Skin != string.Empty)
                {
                    // When the update throws, the catch inserts the property only if it does not
                    // exist yet; otherwise the failure is swallowed and the loop goes on to the
                    // next zone.
                    try
                    {
                        contentAccess.UpdateObjectProperty(item.Zone.ID, Sabit.Values.Text(151376), Sabit.Values.Text(151398) + item.Skin, ObjectTypes.Zone);
                    }
                    catch
                    {
                        if (!contentAccess.ObjectPropertyExists(item.Zone.ID, Sabit.Values.Text(151424), ObjectTypes.Zone))
                            contentAccess.InsertObjectProperty(item.Zone.ID, Sabit.Values.Text(151446), Sabit.Values.Text(151468) + item.Skin, ObjectTypes.Zone, Sabit.Values.Text(151494), item.Zone.PageID, item.Zone.ID);
                    }
                }
            }
            #endregion

            #region Set Zone
            // The wrapper is entry 0 and first is entry 1. First supplies owner, page, block, sort
            // position, inheritance and container, so the new zone takes its place.
            ZoneItem wrapper = items[0];
            ZoneItem first = items[1];

            // Replaces the blank Zone made while parsing with the one that will be saved.
            wrapper.Zone = new Zone();
            wrapper.Zone.OwnerID = first.Zone.OwnerID;
            wrapper.Zone.PageID = first.Zone.PageID;
            wrapper.Zone.BlockName = first.Zone.BlockName;
            wrapper.Zone.SortNo = first.Zone.SortNo;
            wrapper.Zone.Inheritance = first.Zone.Inheritance;
            wrapper.Zone.ZoneContainerID = first.Zone.ZoneContainerID;
            wrapper.Zone.IsSystem = false;
            wrapper.Zone.IsActive = true;
            // A fresh ControlFactory holds only the styles added below; the submitted height is
            // not applied to the wrapper.
            wrapper.Zone.CssStyles = new ControlFactory();

            CssStyles cssTemp;
            if (wrapper.Width != Sabit.Values.Text(151514))
            {
                cssTemp = new CssStyles();
                cssTemp.StyleName = Sabit.Values.Text(151520);
                cssTemp.StyleValue = wrapper.Width;
                wrapper.Zone.CssStyles.Controls.Add(cssTemp);
            }

            if (wrapper.Margin != Sabit.Values.Text(151544))
            {
                cssTemp = new CssStyles();
                cssTemp.StyleName = Sabit.Values.Text(151550);
                cssTemp.StyleValue = wrapper.Margin;
                wrapper.Zone.CssStyles.Controls.Add(cssTemp);
            }

            if (wrapper.Padding != Sabit.Values.Text(151576))
            {
                cssTemp = new CssStyles();
                cssTemp.StyleName = Sabit.Values.Text(151582);
                cssTemp.StyleValue = wrapper.Padding;
                wrapper.Zone.CssStyles.Controls.Add(cssTemp);
            }

            // The level style is added only when some child had a positive value. The wrapper
            // takes the maximum, so children at 2 and 5 give 5.
            if (maxLevel > 0)
            {
                cssTemp = new CssStyles();
                cssTemp.StyleName = Sabit.Values.Text(151610);
                cssTemp.StyleValue = maxLevel.ToString();
                wrapper.Zone.CssStyles.Controls.Add(cssTemp);
            }

            // The CSS class and skin are stored with fixed prefixes before the submitted text.
            wrapper.Zone.CssClass = Sabit.Values.Text(151628) + wrapper.CssClass;
            wrapper.Zone.Skin = Sabit.Values.Text(151644) + wrapper.Skin;

            contentAccess.AddZone(wrapper.Zone);
            #endregion

            // Each child's owner is set to the new zone's ID and saved one zone at a time.
            for (index = 1; index < items.Count; index++)
            {
                ZoneItem item = items[index];
                item.Zone.OwnerID = wrapper.Zone.ID;
                contentAccess.UpdateZoneOwner(item.Zone);
            }

            // Writes a fixed reply, and Response.End stops any further processing of the request.
            context.Response.Write(Sabit.Values.Text(151670));
            context.Response.End();
        }
    }
}
