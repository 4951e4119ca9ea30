/*
 * Renders a property as a drop-down list wrapped in a div, filled by a data source object chosen
 * through the DataSource setting. CreateControl turns DataSource into a Type, which may be given
 * directly, as a type-name string, or as an enum value mapped into the Esnek.DAL namespace. It
 * creates that type with the dictionary passed as value, binds the list to its data and fields,
 * and selects the entry stored under "Value".
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Esnek.DAL;


namespace Esnek.BLL
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DataBoundDropDownListAttribute : DisplayablePropertyAttribute, IHasInputProperties
    {
		private Object dataSource;

		public Object DataSource
		{
			get
			{
				return dataSource;
			}

			set
			{
				dataSource = value;
			}
		}

		private String[] inputProperties;

		public System.String[] InputProperties
		{
			get
			{
				return inputProperties;
			}

			set
			{
				inputProperties = value;
			}
		}
		

        public DataBoundDropDownListAttribute()
        {
        }

        public override System.Web.UI.Control CreateControl(System.Object PropertyOwner, System.Object value, System.String name)
        {			
			// The value must be a Dictionary<String, Object> holding a "Value" key; otherwise the
			// indexer on the next line throws.
			Dictionary<String, Object> attributes = value as Dictionary<String, Object>;
			String selectedValue = attributes["Value"] as String;

			Type dataSourceType = null;

			if (DataSource is Type)
			{
				dataSourceType = (Type)DataSource;
			}
			else if (DataSource is string)
			{
				dataSourceType = Type.GetType((string)DataSource);
			}
			else if (DataSource is Enum)
			{
				// An enum member's name is prefixed with the namespace, so a member named Foo
				// resolves to the type Esnek.DAL.Foo.
				dataSourceType = Type.GetType("Esnek.DAL." + DataSource.ToString());
			}

			// The type needs a constructor taking the dictionary and must implement
			// IDropDownListDataSource; if DataSource matched no branch, dataSourceType is null and
			// this call throws.
			IDropDownListDataSource dataSource = (IDropDownListDataSource)Activator.CreateInstance(dataSourceType, new Object[] { attributes });

            HtmlGenericControl panel = new HtmlGenericControl("div");

			DropDownList dropDownList = new DropDownList();
			dropDownList.ID = name;
			dropDownList.DataSource = dataSource.GetData();
			dropDownList.DataValueField = dataSource.DataValueField;
			dropDownList.DataTextField = dataSource.DataTextField;
			dropDownList.DataBind();
			// Set after DataBind so the list already holds the items the selected value must
			// match.
			dropDownList.SelectedValue = selectedValue;

            panel.Controls.Add(dropDownList);

            return panel;
        }
    }
}
