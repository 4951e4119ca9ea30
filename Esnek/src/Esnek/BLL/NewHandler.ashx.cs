/*
 * Builds the HTML for administrator dialogs that create new content: the mode query parameter
 * picks whether an unsaved page, zone, part or mapping object is prepared, or whether a
 * LinksTreeView filtered by object type is rendered. For the object modes, a radio-button control
 * offering location options goes into a Tabs container first. CreateForm then reflects over the
 * object's database-mapped properties, sorts and filters them, and adds an editor control plus
 * hidden fields describing each one. Scripts that property attributes collect in a shared list
 * come out as one script block, and the rendered markup is written straight to the response.
 */
namespace Esnek.BLL
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Reflection;
    using Esnek.BLL.WebControls;
    using System.Web.UI.HtmlControls;
    using Esnek.DAL;

#region ASHX
	/// <summary>
	/// IsReusable returns false, so ASP.NET creates a new instance for each request and the
	/// UserControlDataStack is never carried from one request to the next.
	/// </summary>
	public class NewHandler : IHttpHandler, IObjectHandler
	{
		private Stack<object> userControlDataStack = new Stack<object>();

		public Stack<object> UserControlDataStack { get { return userControlDataStack; } set { userControlDataStack = value; } }
		
		public void ProcessRequest(HttpContext context)
		{
			context.Response.ContentType = "text/html";
			context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

			// Requests from users outside the Administrator role end here with nothing written to
			// the response.
			if (!context.User.IsInRole("Administrator"))
				return;

			NameValueCollection queryStrings = context.Request.QueryString;

			if (queryStrings["mode"] == null)
			{
				context.Response.Write("mode parameter is missing");
				return;
			}

			string mode = queryStrings["mode"];
			ContentDataAccess contentDataAccess = new ContentDataAccess();
			Tabs tabs = new Tabs();
			string ctx = queryStrings["ctx"];
			string oid = queryStrings["oid"];
			// Concatenating with a missing value adds an empty string, so ctx "edit" with no oid
			// gives the ID "edit_".
			tabs.ID = ctx + "_" + oid;

	#region addMode
			if (mode == "page")
			{
				string template = queryStrings["template"];
				string theme = queryStrings["theme"];
				string containerID = queryStrings["container_id"];
				string templatesPath = contentDataAccess.GetTemplatesPath(theme);
				Page currentPage = contentDataAccess.GetPage(queryStrings["page_id"]);
				Page ownerPage = null;

				// The owner page is loaded only when the current page has a distinct owner;
				// otherwise ownerPage stays null and null is what IsTemplateAllowed receives for
				// the owner check.
				if (currentPage.OwnerID != string.Empty && currentPage.OwnerID != currentPage.ID)
					ownerPage = contentDataAccess.GetPage(currentPage.OwnerID);

				RadioButtonsAttribute radioButtons = new RadioButtonsAttribute();
				radioButtons.OptionsStructName = "PageLocationOptions";

				// A non-numeric option value makes Convert.ToInt32 throw a FormatException.
				if (!string.IsNullOrEmpty(queryStrings["option"]))
					radioButtons.DefaultOption = Convert.ToInt32(queryStrings["option"]);
				else
					radioButtons.DefaultOption = 0;

				List<int> options = new List<int>();
				// Every page type must carry PageTemplateAttribute, because indexing [0] throws
				// when the attribute is absent.
				PageTemplateAttribute currentAttribute = (PageTemplateAttribute)currentPage.GetType().GetCustomAttributes(typeof(PageTemplateAttribute), true)[0];
				PageTemplateAttribute ownerAttribute = null;

				if (ownerPage != null)
					ownerAttribute = (PageTemplateAttribute)ownerPage.GetType().GetCustomAttributes(typeof(PageTemplateAttribute), true)[0];

				Page newPage = CommonMethods.LoadPage(templatesPath + "Pages/" + template + ".ascx");
				newPage.ID = queryStrings["id"];
				newPage.TemplateName = template;
				// A container_id from the query wins; without one, the new page inherits the
				// current page's container.
				newPage.ContainerID = containerID ?? currentPage.ContainerID;
				PageTemplateAttribute templateAttribute = (PageTemplateAttribute)newPage.GetType().GetCustomAttributes(typeof(PageTemplateAttribute), true)[0];

				bool allowedUnderCurrent = CommonMethods.IsTemplateAllowed(currentAttribute, templateAttribute);
				bool allowedUnderOwner = CommonMethods.IsTemplateAllowed(ownerAttribute, templateAttribute);

				// Options 0 and 1 are offered when the template is allowed under the owner, and
				// option 2 when it is allowed under the current page. If neither is allowed, the
				// list stays empty and the default from the query is kept.
				if (allowedUnderCurrent && allowedUnderOwner)
				{
					options.AddRange(new int[] { 0, 1, 2 });
				}
				else if (allowedUnderCurrent)
				{
					// When the template is allowed only under the current page, the new page is
					// forced to option 2.
					radioButtons.DefaultOption = 2;
					options.AddRange(new int[] { 2 });
				}
				else if (allowedUnderOwner)
				{
					// Only options 0 and 1 are offered here, so a default of 2 from the query
					// falls back to 0.
					if (radioButtons.DefaultOption == 2)
						radioButtons.DefaultOption = 0;
					options.AddRange(new int[] { 0, 1 });
				}

				string path = currentPage.Path;

				// Options 0 and 1 place the new page at the current page's parent path, and option
				// 2 places it under the current page. For example, "/a/b" becomes "/a/" for
				// options 0 and 1, and "/a/b/" for option 2.
				switch (radioButtons.DefaultOption)
				{
					case 0:
					case 1:
						newPage.Path = path.Substring(0, path.LastIndexOf('/') + 1);
						break;
					case 2:
						newPage.Path = path + "/";
						break;
				}

				// The cast requires CreateControl to return an HtmlGenericControl for pages; the
				// rel attribute ties that control to the new page's ID.
				HtmlGenericControl pageControl = (HtmlGenericControl)radioButtons.CreateControl(newPage, options, "Page");
				pageControl.Attributes["rel"] = "page_" + newPage.ID;
				tabs.Add(pageControl, radioButtons.TabName);

				CreateForm(newPage, tabs);

				string html = CommonMethods.RenderControl(tabs);
				// The new page's ID is sent back as a hidden newPageID input, attribute-encoded so
				// quotes in the ID cannot break the markup.
				html = html + string.Format("<input type=\"hidden\" id=\"newPageID\" value=\"{0}\" />", HttpUtility.HtmlAttributeEncode(newPage.ID));
				context.Response.Write(html);
			}
			else if (mode == "zone")
			{
				Zone zone = new Zone();
				zone.ZoneContainerID = queryStrings["zone_container_id"];
				string location = queryStrings["location"];
				// Convert.ToBoolean returns false for a missing value, and throws for strings
				// other than "true" or "false".
				bool preview = Convert.ToBoolean(queryStrings["preview"]);

				// In preview, the container ID is translated through GetZoneContainerID, and
				// location is forced to "inside". That value falls through to the final branch,
				// which offers only option 2.
				if (preview)
				{
					zone.ZoneContainerID = contentDataAccess.GetZoneContainerID(zone.ZoneContainerID, ViewMode.Preview);
					location = "inside";
				}

				RadioButtonsAttribute radioButtons = new RadioButtonsAttribute();
				radioButtons.OptionsStructName = "ZoneLocationOptions";
				List<int> options = new List<int>();

				// Location mapping: "before" defaults to 1 and "after" to 0, both offering 0, 1
				// and 2; "top" and "bottom" default to 0 with options 0 and 1; anything else
				// offers only option 2.
				if (location == "before")
				{
					radioButtons.DefaultOption = 1;
					options.AddRange(new int[] { 0, 1, 2 });
				}
				else if (location == "after")
				{
					radioButtons.DefaultOption = 0;
					options.AddRange(new int[] { 0, 1, 2 });
				}
				else if (location == "top" || location == "bottom")
				{
					radioButtons.DefaultOption = 0;
					options.AddRange(new int[] { 0, 1 });
				}
				else
				{
					radioButtons.DefaultOption = 2;
					options.AddRange(new int[] { 2 });
				}

				tabs.Add(radioButtons.CreateControl(zone, options, "Zone"), radioButtons.TabName);
				CreateForm(zone, tabs);
				context.Response.Write(CommonMethods.RenderControl(tabs));
			}
			else if (mode == "part")
			{
				string partType = queryStrings["partType"];
				string theme = queryStrings["theme"];
				string zoneID = queryStrings["zone_id"];
				UserProfile userProfile = contentDataAccess.GetUserProfile(context.User.Identity.Name);
				string templatesPath = contentDataAccess.GetTemplatesPath(theme);

				Part part = (Part)new UserControl().LoadControl(templatesPath + "/Parts/" + partType + ".ascx");
				part.PartType = partType;
				part.ContainerID = queryStrings["container_id"];

				// A zone_id is valid only for parts deriving from PartWithZones; for any other
				// part the as-cast yields null and the assignment throws.
				if (!string.IsNullOrWhiteSpace(zoneID))
				{
					(part as PartWithZones).ZoneID = zoneID;
					Zone parentZone = contentDataAccess.GetZone(zoneID, true, true);
					Zone contentZone = null;
					// contentZone must start as null, because FindContentZone only searches while
					// it is still null.
					FindContentZone(parentZone, ref contentZone);

					if (contentZone != null)
					{
						Type partClass = part.GetType();

						// Width is preferred over ContentWidth, and MinHeight over
						// ContentMinHeight, so a part exposing both gets only the first.
						PropertyInfo widthProperty = partClass.GetProperty("Width");
						if (widthProperty == null)
							widthProperty = partClass.GetProperty("ContentWidth");

						// The zone value is read as a CSS declaration. For example, "width:300px;"
						// splits to "300px;", stripping gives "300", and the property receives
						// 300. A value without a colon makes [1] throw.
						if (widthProperty != null && !string.IsNullOrWhiteSpace(contentZone.Width.Value))
							widthProperty.SetValue(part, Convert.ToInt32(contentZone.Width.Value.Split(':')[1].Replace("px", "").Replace(";", "")), null);

						PropertyInfo heightProperty = partClass.GetProperty("MinHeight");
						if (heightProperty == null)
							heightProperty = partClass.GetProperty("ContentMinHeight");

						if (heightProperty != null && !string.IsNullOrWhiteSpace(contentZone.MinHeight.Value))
							heightProperty.SetValue(part, Convert.ToInt32(contentZone.MinHeight.Value.Split(':')[1].Replace("px", "").Replace(";", "")), null);
					}
				}

				string partLocation = queryStrings["part_location"];
				RadioButtonsAttribute radioButtons = new RadioButtonsAttribute();
				radioButtons.OptionsStructName = "PartLocationOptions";
				List<int> options = new List<int>();

				// Part location mapping: "before" defaults to 1 and "after" to 0, both offering 0
				// and 1; any other value, including a missing one, offers only option 2.
				if (partLocation == "before")
				{
					radioButtons.DefaultOption = 1;
					options.AddRange(new int[] { 0, 1 });
				}
				else if (partLocation == "after")
				{
					radioButtons.DefaultOption = 0;
					options.AddRange(new int[] { 0, 1 });
				}
				else
				{
					radioButtons.DefaultOption = 2;
					options.AddRange(new int[] { 2 });
				}

				tabs.Add(radioButtons.CreateControl(part, options, "Part"), radioButtons.TabName);
				// partLocation is passed on so the permission check in CreateForm can tell whether
				// ContainerID names a sibling part or a zone.
				CreateForm(part, tabs, partLocation);
				context.Response.Write(CommonMethods.RenderControl(tabs));
			}
			else if (mode == "mapping")
			{
				Mapping mapping = contentDataAccess.GetMappedPart("Mapping");
				CreateForm(mapping, tabs);

				// When CreateForm produced at most one tab, only the General tab's content is
				// rendered, without the tab strip.
				if (tabs.Items.Count <= 1)
					context.Response.Write(CommonMethods.RenderControl(tabs.Items[TabNames.General].TabContent));
				else
					context.Response.Write(CommonMethods.RenderControl(tabs));
			}
			else if (mode == "documents")
			{
				// Each link mode differs only in the part-type filter; "links" lists pages instead
				// of parts.
				LinksTreeView linksTreeView = new LinksTreeView(null, ObjectTypes.Part, new string[] { "Document", "File" });
				context.Response.Write(CommonMethods.RenderControl(linksTreeView));
			}
			else if (mode == "images")
			{
				LinksTreeView linksTreeView = new LinksTreeView(null, ObjectTypes.Part, new string[] { "Image" });
				context.Response.Write(CommonMethods.RenderControl(linksTreeView));
			}
			else if (mode == "flash")
			{
				LinksTreeView linksTreeView = new LinksTreeView(null, ObjectTypes.Part, new string[] { "Flash" });
				context.Response.Write(CommonMethods.RenderControl(linksTreeView));
			}
			else if (mode == "media" || mode == "videos")
			{
				LinksTreeView linksTreeView = new LinksTreeView(null, ObjectTypes.Part, new string[] { "Video", "Audio" });
				context.Response.Write(CommonMethods.RenderControl(linksTreeView));
			}
			else if (mode == "links")
			{
				LinksTreeView linksTreeView = new LinksTreeView(null, ObjectTypes.Page);
				context.Response.Write(CommonMethods.RenderControl(linksTreeView));
			}
	#endregion
		}

		/// <summary>
		/// Depth-first, pre-order search for the first zone whose PartRole is "Content". A parent
		/// that matches wins over its children, and the loop stops at the first child subtree that
		/// yields a match.
		/// </summary>
		private void FindContentZone(Zone zone, ref Zone contentZone)
		{
			if (zone.PartRole == "Content")
				contentZone = zone;

			if (contentZone == null && zone.ChildZones != null)
			{
				foreach (Zone childZone in zone.ChildZones)
				{
					FindContentZone(childZone, ref contentZone);

					if (contentZone != null)
						break;
				}
			}
		}

		/// <summary>
		/// Passes a null part location, so a Part's permission check treats its ContainerID as a
		/// zone ID.
		/// </summary>
		protected void CreateForm(IObjectType PropertyOwner, Tabs Tabs)
		{
			CreateForm(PropertyOwner, Tabs, null);
		}

		protected void CreateForm(IObjectType PropertyOwner, Tabs Tabs, string partLocation)
		{
			PropertyInfo[] properties = PropertyOwner.GetType().GetProperties();
			List<string> scriptBag = new List<string>();
			int index = 0;
			List<ObjectProperty> objectProperties = new List<ObjectProperty>();

			foreach (PropertyInfo property in properties)
			{
				// Each mapped attribute on a property produces its own entry. Only
				// DisplayablePropertyAttribute sets SortNo; other attributes keep whatever value
				// ObjectProperty starts with.
				foreach (object attribute in property.GetCustomAttributes(typeof(IDatabaseMappedProperty), false))
				{
					ObjectProperty objectProperty = new ObjectProperty();
					objectProperty.Property = property;
					objectProperty.DBProperty = (IDatabaseMappedProperty)attribute;

					if (attribute is DisplayablePropertyAttribute)
						objectProperty.SortNo = ((DisplayablePropertyAttribute)attribute).SortNo;

					objectProperties.Add(objectProperty);
				}
			}

			// List.Sort is not stable, so entries with equal SortNo may not keep their declaration
			// order.
			objectProperties.Sort(delegate(ObjectProperty x, ObjectProperty y) { return x.SortNo.CompareTo(y.SortNo); });

			foreach (ObjectProperty objectProperty in objectProperties)
			{
				PropertyInfo property = objectProperty.Property;
				string propertyName = property.Name;
				IDatabaseMappedProperty dbProperty = objectProperty.DBProperty;

				// The user needs at least one listed role. A non-null but empty role list hides
				// the property from everyone. A profile cached in HttpContext.Items is used before
				// falling back to the data layer.
				if (dbProperty.AuthorizedRoles != null)
				{
					ContentDataAccess contentDataAccess = new ContentDataAccess();
					UserProfile userProfile = (UserProfile)HttpContext.Current.Items["UserProfile"] ?? contentDataAccess.GetUserProfile(HttpContext.Current.User.Identity.Name);
					bool hasRole = false;

					foreach (string role in dbProperty.AuthorizedRoles)
					{
						if (userProfile.Roles.ContainsKey(role))
						{
							hasRole = true;
							break;
						}
					}

					if (!hasRole)
						continue;
				}

				if (dbProperty is ISecured)
				{
					ISecured secured = (ISecured)dbProperty;
					ContentDataAccess contentDataAccess = new ContentDataAccess();
					UserProfile userProfile = contentDataAccess.GetUserProfile(HttpContext.Current.User.Identity.Name);
					bool permitted = true;

					// Object types other than Page, Zone and Part keep permitted as true.
					switch (PropertyOwner.ObjectType)
					{
						case ObjectTypes.Page:
							permitted = Security.UserHasPermission(secured.ActionType, userProfile, PropertyOwner.ObjectType, null, PropertyOwner.ContainerID);
							break;

						case ObjectTypes.Zone:
							permitted = Security.UserHasPermission(secured.ActionType, userProfile, PropertyOwner.ObjectType, contentDataAccess.GetPageIDByZoneID(PropertyOwner.ContainerID), PropertyOwner.ContainerID);
							break;

						case ObjectTypes.Part:
							// For "before" and "after", ContainerID is resolved through
							// GetZoneIDByPartID to the zone holding that part; otherwise
							// ContainerID is used directly as the zone ID.
							if (partLocation == "before" || partLocation == "after")
							{
								string zoneID = contentDataAccess.GetZoneIDByPartID(PropertyOwner.ContainerID);
								permitted = Security.UserHasPermission(secured.ActionType, userProfile, ObjectTypes.Zone, contentDataAccess.GetPageIDByZoneID(zoneID), zoneID);
							}
							else
							{
								permitted = Security.UserHasPermission(secured.ActionType, userProfile, ObjectTypes.Zone, contentDataAccess.GetPageIDByZoneID(PropertyOwner.ContainerID), PropertyOwner.ContainerID);
							}
							break;
					}

					if (!permitted)
						continue;
				}

				// index counts only properties that survived the filters, so fallback IDs run
				// prop_1, prop_2, and so on in display order.
				index++;
				// Every attribute receives the same list, and its contents are emitted once in the
				// script block at the end.
				dbProperty.ScriptBag = scriptBag;
				object value = property.GetValue(PropertyOwner, null);
				string typeName = property.PropertyType.Name;
				bool isCollection = false;

				// A List<T> property reports its item type's name. An ObjectCollection<T> property
				// reports "Collection" and later also gets a _type hidden field.
				if (property.PropertyType.IsGenericType)
				{
					Type genericType = property.PropertyType.GetGenericTypeDefinition();

					if (genericType == typeof(List<>))
					{
						typeName = property.PropertyType.GetGenericArguments()[0].Name;
					}
					else if (genericType == typeof(ObjectCollection<>))
					{
						isCollection = true;
						typeName = "Collection";
					}
				}

				// A stored ID from PropertyIDs is preferred; the running index is used only when
				// none is stored.
				string controlID = "prop_";

				if (PropertyOwner.PropertyIDs.ContainsKey(propertyName))
					controlID = controlID + PropertyOwner.PropertyIDs[propertyName].ToString();
				else
					controlID = controlID + index;

				HiddenField hiddenField;

				// The hidden value has the form name|ContainerID|typeName|OwnerID|ID, for example
				// "Title|c1|String|o1|p1". Non-displayable properties also append "|" and their
				// value.
				if (dbProperty.MemberOf == null)
				{
					hiddenField = new HiddenField();
					hiddenField.ID = controlID;
					hiddenField.Value = string.Format("{0}|{1}|{2}|{3}|{4}", propertyName, PropertyOwner.ContainerID, typeName, PropertyOwner.OwnerID, PropertyOwner.ID);

					if (dbProperty is IDisplayable)
					{
						IDisplayable displayable = dbProperty as IDisplayable;
						Tabs.Add(displayable.CreateControl(PropertyOwner, value, controlID), displayable.TabName);
						Tabs.Add(hiddenField, displayable.TabName);
					}
					else
					{
						hiddenField.Value = hiddenField.Value + string.Format("|{0}", value);
						Tabs.Add(hiddenField);
					}

					if (isCollection)
					{
						hiddenField = new HiddenField();
						hiddenField.ID = string.Format("{0}_type", property.Name);
						Type itemType = property.PropertyType.GetGenericArguments()[0];
						// "+" in nested type names becomes "." and "`1" is removed before the
						// assembly name is added, so "Esnek.Outer+Item" becomes "Esnek.Outer.Item,
						// " followed by the assembly name.
						hiddenField.Value = string.Format("{0}, {1}", itemType.FullName.Replace("+", ".").Replace("`1", ""), itemType.Assembly.GetName().Name);

						TabNames tabName = TabNames.General;
						if (dbProperty is IDisplayable)
							tabName = (dbProperty as IDisplayable).TabName;

						Tabs.Add(hiddenField, tabName);
					}
				}
				else
				{
					// Mapped properties get the ID "mapped_Name", or "Bound.Name" when the
					// attribute names a bound property.
					if (dbProperty.BoundPropertyName == null)
						controlID = string.Format("mapped_{0}", property.Name);
					else
						controlID = string.Format("{0}.{1}", dbProperty.BoundPropertyName, property.Name);

					if (dbProperty is IDisplayable)
					{
						IDisplayable displayable = dbProperty as IDisplayable;
						Tabs.Add(displayable.CreateControl(PropertyOwner, value, controlID), displayable.TabName);

						hiddenField = new HiddenField();
						hiddenField.ID = controlID;
						hiddenField.Value = string.Format("{0}, {1}", property.PropertyType.FullName.Replace("+", ".").Replace("`1", ""), property.PropertyType.Assembly.GetName().Name);
						Tabs.Add(hiddenField, displayable.TabName);
					}
					else
					{
						hiddenField = new HiddenField();
						hiddenField.ID = controlID;
						// value must be non-null here, since ToString is called on it; line breaks
						// are removed so the value stays on one line between the "|" separators.
						hiddenField.Value = string.Format("{0}, {1}|{2}", property.PropertyType.FullName.Replace("+", ".").Replace("`1", ""), property.PropertyType.Assembly.GetName().Name, value.ToString().Replace("\r", "").Replace("\n", ""));

						// The owner's ID is appended only for properties without a bound property
						// name.
						if (dbProperty.BoundPropertyName == null)
							hiddenField.Value = hiddenField.Value + "|" + PropertyOwner.ID;

						Tabs.Add(hiddenField);
					}
				}
			}

			Literal scripts = new Literal();
			// The collected scripts are joined with no separator, so each attribute's script must
			// end its own statements.
			scripts.Text = "<script type=\"text/javascript\">" + string.Join("", scriptBag.ToArray()) + "</script>";
			Tabs.Add(scripts);

			Literal objectType = new Literal();
			// The object type is lowercased, so ObjectTypes.Part becomes "part".
			objectType.Text = string.Format("<input type=\"hidden\" id=\"objectType\" value=\"{0}\" />", PropertyOwner.ObjectType.ToString().ToLower());
			Tabs.Add(objectType);
		}

		#region IHttpHandler Members

		/// <summary>
		/// Loads the control through a throwaway UserControl, the same way parts are loaded in
		/// ProcessRequest.
		/// </summary>
		public Control LoadControl(string virtualPath)
		{
			return new UserControl().LoadControl(virtualPath);
		}
		
		public bool IsReusable
		{
			get
			{
				return false;
			}
		}
		#endregion
	}

#endregion
}
