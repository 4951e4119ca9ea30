/*
 * Places pages in a site's ordering and keeps stored paths consistent. SetPageLocation finds an
 * owner and a sort number for a page placed relative to a reference page. Options 0 and 1 shift
 * sort numbers in a loaded table of pages and save it. Option 2 takes one past a scalar query
 * result. UpdateChildrenPath rewrites path prefixes down the tree, and AddPage inserts a record
 * under a generated ID. When a given session value is set, affected pages that implement
 * IHasGuestObjects are loaded and updated after the saves.
 */
namespace Esnek.DAL
{
	using System;
	using System.Data;
	using System.Web;
	using HtmlAgilityPack;
	using Esnek.BLL;

	public partial class ContentDataAccess
	{
		/// <summary>
		/// Option 0 places the page after the reference and option 1 at its position; any value
		/// other than 0, 1 or 2 leaves both outputs null and saves nothing. Example with the
		/// reference at sort 3 and rows at 2, 3, 4 and 5: option 0 moves 4 and 5 to 5 and 6 and
		/// returns 4, while option 1 moves 3, 4 and 5 up by one and returns 3.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetPageLocation(string ReferenceID, int PageLocationOption, out string OwnerID, out string SortNo)
		{
			string sql = string.Empty;
			string ownerID = string.Empty;
			string referenceSortNo = string.Empty;
			string siteID = GetCurrentSite().ID;
			SortNo = null;
			OwnerID = null;
			DataTable pages = new DataTable();

			switch (PageLocationOption)
			{
				case 0:
				case 1:
					sql = StringTable.Get(16632) + ReferenceID;
					ownerID = ExecuteScalar(sql).ToString();
					// A scalar result equal to ReferenceID makes it the owner and goes into the
					// next query; otherwise OwnerID stays null and the query uses only the site
					// ID.
					if (ownerID == ReferenceID)
					{
						sql = string.Format(StringTable.Get(16742), ownerID, siteID);
						OwnerID = ownerID;
					}
					else
					{
						sql = StringTable.Get(17078) + siteID;
						OwnerID = null;
					}
					pages = GetDataTable(sql);

					// Indexing [0] throws if the loaded table holds no row for the reference page.
					DataRow referenceRow = pages.Select(StringTable.Get(17372) + ReferenceID)[0];
					referenceSortNo = referenceRow[StringTable.Get(17460)].ToString();

					if (PageLocationOption == 0)
					{
						DataRow[] rows = pages.Select(StringTable.Get(17860));
						for (int i = 0; i < rows.Length; i++)
						{
							DataRow row = rows[i];
							int rowSortNo = Convert.ToInt32(row[StringTable.Get(17910)]);
							if (rowSortNo > Convert.ToInt32(referenceSortNo))
							{
								row[StringTable.Get(17924)] = (rowSortNo + 1).ToString();
							}
						}
						SortNo = (Convert.ToInt32(referenceSortNo) + 1).ToString();
					}
					else
					{
						DataRow[] rows = pages.Select(StringTable.Get(17938));
						for (int i = 0; i < rows.Length; i++)
						{
							DataRow row = rows[i];
							int rowSortNo = Convert.ToInt32(row[StringTable.Get(17988)]);
							if (rowSortNo >= Convert.ToInt32(referenceSortNo))
							{
								row[StringTable.Get(18002)] = (rowSortNo + 1).ToString();
							}
						}
						SortNo = referenceSortNo;
					}
					break;

				case 2:
					sql = string.Format(StringTable.Get(17474), ReferenceID, siteID);
					// Here ReferenceID itself becomes the owner, and no rows are shifted.
					SortNo = (Convert.ToInt32(ExecuteScalar(sql)) + 1).ToString();
					OwnerID = ReferenceID;
					break;
			}

			// Only options 0 and 1 fill the table, so only they save shifted rows.
			if (pages.Rows.Count > 0)
			{
				Update(pages, StringTable.Get(18016));
			}

			// This check runs after the save, so the new sort numbers are stored even when the
			// guest-object step is skipped.
			if (HttpContext.Current.Session[StringTable.Get(18054)] == null)
			{
				return;
			}

			if (PageLocationOption == 0)
			{
				DataRow[] movedRows = pages.Select(StringTable.Get(18102) + referenceSortNo);
				for (int i = 0; i < movedRows.Length; i++)
				{
					string pageID = movedRows[i][StringTable.Get(18184)].ToString();
					// A second Select on the same table looks up the template name for each
					// matched page.
					string templateName = pages.Select(StringTable.Get(18204) + pageID)[0][StringTable.Get(18304)].ToString();
					Page page = GetPage(pageID, templateName, GetTemplatesPath());
					if (page is IHasGuestObjects)
					{
						InvokeUpdateReflectedProperties(page as IHasGuestObjects);
					}
				}
			}
			else if (PageLocationOption == 1)
			{
				DataRow[] movedRows = pages.Select(StringTable.Get(18318) + referenceSortNo);
				for (int i = 0; i < movedRows.Length; i++)
				{
					string pageID = movedRows[i][StringTable.Get(18402)].ToString();
					string templateName = pages.Select(StringTable.Get(18422) + pageID)[0][StringTable.Get(18522)].ToString();
					Page page = GetPage(pageID, templateName, GetTemplatesPath());
					if (page is IHasGuestObjects)
					{
						InvokeUpdateReflectedProperties(page as IHasGuestObjects);
					}
				}
			}
		}

		/// <summary>
		/// Works depth-first: each child's path is rewritten before its own children are visited,
		/// and each call saves its child rows only after all deeper calls return.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateChildrenPath(string PageID, string NewPath, string OldPath)
		{
			DataTable children = GetDataTable(StringTable.Get(18536) + PageID);
			if (children != null && children.Rows.Count > 0)
			{
				foreach (DataRow row in children.Rows)
				{
					string childOldPath = row[StringTable.Get(18918)].ToString();
					// Swaps the old prefix for the new one, so OldPath "/a/b" and NewPath "/x"
					// turn "/a/b/c" into "/x/c"; a child path shorter than OldPath makes Substring
					// throw.
					string childNewPath = NewPath + childOldPath.Substring(OldPath.Length);
					row[StringTable.Get(18932)] = childNewPath;
					UpdateChildrenPath(row[StringTable.Get(18946)].ToString(), childNewPath, childOldPath);
				}
				Update(children, StringTable.Get(18966));
			}

			// Every recursive call reaches this check, so guest objects are moved for each page in
			// the subtree, leaf pages included.
			if (HttpContext.Current.Session[StringTable.Get(19004)] == null)
			{
				return;
			}

			Page page = GetPage(PageID, GetPageTemplateName(PageID), GetTemplatesPath());
			if (page is IHasGuestObjects)
			{
				InvokeMoveGuestObjects(page as IHasGuestObjects, NewPath);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string AddPage(string OwnerID, string ContainerID)
		{
			// An empty owner is treated as none, and the new page's own ID is then stored as its
			// owner.
			if (OwnerID == "")
			{
				OwnerID = null;
			}

			string pageID = GenerateID((string)GetScalar(StringTable.Get(19052)));
			ExecuteNonQuery(string.Format(StringTable.Get(19204), OwnerID ?? pageID, ContainerID, pageID));
			return pageID;
		}
	}
}
