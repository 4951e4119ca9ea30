/*
 * Thin static wrappers, each taking its operands as System.Object, casting them to one concrete
 * framework, SQLite or Esnek type, and forwarding to a single member of that type. Callers pass
 * values from one wrapper to the next: a request path comes from GetRequest, GetRequestUrl and
 * GetLocalPath, and a DataTable is walked with GetTableRows, GetCollectionEnumerator,
 * EnumeratorMoveNext, GetEnumeratorCurrent and, where needed, DisposeObject. Because every
 * parameter is untyped, a wrong argument fails only at run time with InvalidCastException, and a
 * null instance target fails when its member is reached. Every method carries
 * MethodImplOptions.NoInlining, so the JIT keeps each one as its own call frame. The four clear
 * methods are the only ones that take a lock, on the dictionary being cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data.Common;
using System.Data;
using System.Reflection;
using Esnek.BLL;
using SubSonic;
using System.IO;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        /// <summary>
        /// HttpContext.Items is storage for the current request only; the IDictionary returned here
        /// is what DictionaryContains, GetDictionaryItem and SetDictionaryItem act on, so values
        /// put there are gone when the request ends.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetContextItems(System.Object context) =>
            ((System.Web.HttpContext)context).Items;
        /// <summary>
        /// Contains reports whether the key is present, which GetDictionaryItem alone cannot tell
        /// apart from a key stored with a null value, because the non-generic IDictionary indexer
        /// returns null for a missing key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Boolean DictionaryContains(System.Object dictionary,
            System.Object key) =>
            ((System.Collections.IDictionary)dictionary).Contains(key);
        /// <summary>
        /// First link of the request-path chain: the HttpRequest returned here goes to
        /// GetRequestUrl, and the Uri from that goes to GetLocalPath.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetRequest(System.Object context) =>
            ((System.Web.HttpContext)context).Request;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetRequestUrl(System.Object request) =>
            ((System.Web.HttpRequest)request).Url;
        /// <summary>
        /// LocalPath drops the query and fragment and unescapes percent-encoding, so a request for
        /// /a/b%20c.aspx?x=1 yields "/a/b c.aspx".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetLocalPath(System.Object uri) =>
            ((System.Uri)uri).LocalPath;
        /// <summary>
        /// Site.Path comes back untyped; StringStartsWith can then test a request path against it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetSitePath(System.Object site) =>
            ((global::Esnek.BLL.Site)site).Path;
        /// <summary>
        /// The comparison mode is passed through unchanged: "/Blog/Post" starts with "/blog" under
        /// StringComparison.OrdinalIgnoreCase but not under Ordinal. An empty prefix always
        /// matches, and a null prefix throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Boolean StringStartsWith(System.Object text, System.Object prefix, System.StringComparison comparison) =>
            ((System.String)text).StartsWith((System.String)prefix, comparison);
        /// <summary>
        /// The IDictionary indexer setter adds the key when absent and overwrites the value when
        /// present, so repeated calls with one key keep only the last value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDictionaryItem(System.Object dictionary, System.Object key, System.Object value) =>
            ((System.Collections.IDictionary)dictionary)[key] = value;
        /// <summary>
        /// For a Hashtable, and for a Dictionary&lt;TKey,TValue&gt; seen through IDictionary, a
        /// missing key yields null instead of throwing; use DictionaryContains first when a stored
        /// null must be told apart from no entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetDictionaryItem(System.Object dictionary,
            System.Object key) =>
            ((System.Collections.IDictionary)dictionary)[key];
        /// <summary>
        /// The ID is returned boxed as object whatever its declared type, so the caller has to cast
        /// or convert it; GetSiteID and GetTranslationContainerID below work the same way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetTranslationID(System.Object translation) =>
            ((global::Esnek.BLL.Translation)translation).ID;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetSiteID(System.Object site) =>
            ((global::Esnek.BLL.Site)site).ID;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetTranslationContainerID(System.Object translation) =>
            ((global::Esnek.BLL.Translation)translation).ContainerID;
        /// <summary>
        /// String.Format with two arguments: "{0}/{1}" with "a" and 5 gives "a/5". A null argument
        /// formats as an empty string, a null format throws ArgumentNullException, and a
        /// placeholder such as {2} throws FormatException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object FormatWithTwoArguments(System.Object format,
            System.Object first, System.Object second) =>
            System.String.Format((System.String)format, first, second);
        /// <summary>
        /// Reads Control.ID; SetControlID further down writes the same property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetControlID(System.Object control) =>
            ((System.Web.UI.Control)control).ID;
        /// <summary>
        /// Select() with no filter returns the table's current rows as a new DataRow array, leaving
        /// out rows marked deleted; the array is a snapshot, rows added later are not in it, and an
        /// empty table gives an empty array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object SelectAllRows(System.Object table) =>
            ((System.Data.DataTable)table).Select();
        /// <summary>
        /// CurrentHandler is the IHttpHandler serving the request, returned untyped so the caller
        /// decides what to cast it to.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetCurrentHandler(System.Object context) =>
            ((System.Web.HttpContext)context).CurrentHandler;
        /// <summary>
        /// String.Concat treats a null argument as an empty string, so "a", null, "b", "c" gives
        /// "abc"; a non-string argument throws InvalidCastException at the cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object ConcatFourStrings(System.Object first,
            System.Object second, System.Object third, System.Object fourth) =>
            System.String.Concat((System.String)first, (System.String)second, (System.String)third, (System.String)fourth);
        /// <summary>
        /// Forwards one string to CommonMethods.LoadPage and returns its result untyped; the
        /// three-argument overload is reached through InvokeLoadPageWithArguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeLoadPage(System.Object path) =>
            CommonMethods.LoadPage((string)path);
        /// <summary>
        /// The DataRowCollection returned here is what GetCollectionEnumerator, GetCollectionCount
        /// and AddRow take.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetTableRows(System.Object table) =>
            ((System.Data.DataTable)table).Rows;
        /// <summary>
        /// Works for any InternalDataCollectionBase, such as the rows from GetTableRows or the
        /// columns from GetTableColumns; the enumerator starts before the first item, so
        /// EnumeratorMoveNext must be called before GetEnumeratorCurrent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetCollectionEnumerator(System.Object collection) =>
            ((System.Data.InternalDataCollectionBase)collection).GetEnumerator();
        /// <summary>
        /// Current is only meaningful after EnumeratorMoveNext has returned true; it is typed
        /// object, so each item has to be cast, for example to DataRow or Match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetEnumeratorCurrent(System.Object enumerator) =>
            ((System.Collections.IEnumerator)enumerator).Current;
        /// <summary>
        /// Returns false once the last item has been passed, which ends a loop built from these
        /// wrappers; an empty collection returns false on the first call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Boolean EnumeratorMoveNext(System.Object enumerator) =>
            ((System.Collections.IEnumerator)enumerator).MoveNext();
        /// <summary>
        /// Disposes any IDisposable, such as a SQLite command or connection; an argument that does
        /// not implement IDisposable throws InvalidCastException, and null throws
        /// NullReferenceException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeObject(System.Object disposable) =>
            ((System.IDisposable)disposable).Dispose();
        /// <summary>
        /// Start of the user-name chain: the principal returned here feeds GetIdentity, whose
        /// IIdentity feeds GetIdentityName. HttpContext.User can be null when nothing has set a
        /// principal, and GetIdentity then throws NullReferenceException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetContextUser(System.Object context) =>
            ((System.Web.HttpContext)context).User;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetIdentity(System.Object principal) =>
            ((System.Security.Principal.IPrincipal)principal).Identity;
        /// <summary>
        /// Returns IIdentity.Name untyped; GetProfileUserName reads a UserProfile's name the same
        /// way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetIdentityName(System.Object identity) =>
            ((System.Security.Principal.IIdentity)identity).Name;
        /// <summary>
        /// String.Split keeps empty entries: "a,,b" split on ',' gives {"a", "", "b"}, and "" gives
        /// a single empty string. A null separator array splits on white space instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object SplitString(System.Object text,
            System.Object separators) =>
            ((System.String)text).Split((System.Char[])separators);
        /// <summary>
        /// Three-argument Format: "{0}-{1}-{2}" with 1, 2, 3 gives "1-2-3"; a placeholder beyond
        /// {2} throws FormatException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object FormatWithThreeArguments(System.Object format,
            System.Object first, System.Object second, System.Object third) =>
            System.String.Format((System.String)format, first, second, third);
        /// <summary>
        /// The string != operator compares contents ordinally, not references: two separately built
        /// "abc" strings do not differ, "abc" and "ABC" do, null differs from "", and two nulls do
        /// not differ.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Boolean StringsDiffer(System.Object left,
            System.Object right) =>
            (System.String)left != (System.String)right;
        /// <summary>
        /// The filter is a DataColumn expression such as "ID = 5"; a malformed expression throws,
        /// and a filter no row matches gives an empty array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object SelectRows(System.Object table, System.Object filter) =>
            ((System.Data.DataTable)table).Select((System.String)filter);
        /// <summary>
        /// Convert.ToInt32(string) returns 0 for null, throws FormatException for text such as
        /// "4a", and throws OverflowException for values outside Int32 such as "3000000000".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 ConvertStringToInt32(System.Object text) =>
            System.Convert.ToInt32((System.String)text);
        /// <summary>
        /// Convert.ToInt32(object) returns 0 for null, parses strings, converts boxed numbers with
        /// round-half-to-even (2.5 gives 2, 3.5 gives 4), and throws InvalidCastException for
        /// DBNull.Value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 ConvertToInt32(System.Object value) =>
            System.Convert.ToInt32(value);
        /// <summary>
        /// Writes a column by name; an unknown column name throws ArgumentException, as does a
        /// value the column cannot convert. For a row already in a table an Unchanged row becomes
        /// Modified, which UpdateTable later writes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetRowValue(System.Object row, System.Object columnName,
            System.Object value) =>
            ((System.Data.DataRow)row)[(System.String)columnName] = value;
        /// <summary>
        /// Unlike ConvertStringToInt32, Int32.Parse throws ArgumentNullException for null instead
        /// of returning 0; surrounding white space is accepted, so " 42 " gives 42.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 ParseInt32(System.Object text) =>
            System.Int32.Parse((System.String)text);
        /// <summary>
        /// Count of a row or column collection, read without enumerating it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetCollectionCount(System.Object collection) =>
            ((System.Data.InternalDataCollectionBase)collection).Count;
        /// <summary>
        /// Passes three strings, in the same order, to the three-argument CommonMethods.LoadPage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeLoadPageWithArguments(System.Object first,
            System.Object second, System.Object third) =>
            CommonMethods.LoadPage((string)first, (string)second, (string)third);
        /// <summary>
        /// The five IHasGuestObjects wrappers in this class cast the owner to that interface and
        /// forward one call, so an owner that does not implement it throws InvalidCastException
        /// before the call is made.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeUpdateReflectedProperties(System.Object owner) =>
            ((global::Esnek.BLL.IHasGuestObjects)owner).UpdateReflectedProperties();
        /// <summary>
        /// Substring("abcdef", 2) gives "cdef"; a startIndex equal to the length gives "", and a
        /// negative or larger index throws ArgumentOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object SubstringFrom(System.Object text,
            System.Int32 startIndex) =>
            ((System.String)text).Substring(startIndex);
        /// <summary>
        /// Null parts count as empty, so "x" and null give "x".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object ConcatTwoStrings(System.Object first,
            System.Object second) =>
            System.String.Concat((System.String)first, (System.String)second);
        /// <summary>
        /// The target is cast to string, so a non-string throws InvalidCastException while null is
        /// passed through to MoveGuestObjects.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeMoveGuestObjects(System.Object owner, System.Object target) =>
            ((global::Esnek.BLL.IHasGuestObjects)owner).MoveGuestObjects((string)target);
        /// <summary>
        /// Page.ContainerID returned untyped, like the other Page accessors below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetPageContainerID(System.Object page) =>
            ((global::Esnek.BLL.Page)page).ContainerID;
        /// <summary>
        /// A non-string id throws InvalidCastException at the cast; null is assigned as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlID(System.Object control, System.Object id) =>
            ((System.Web.UI.Control)control).ID = (System.String)id;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPageOwnerID(System.Object page, System.Object ownerID) =>
            ((global::Esnek.BLL.Page)page).OwnerID = (System.String)ownerID;
        /// <summary>
        /// MemberInfo.Name is the bare member name, such as "Title" for a property, without the
        /// declaring type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetMemberName(System.Object member) =>
            ((System.Reflection.MemberInfo)member).Name;
        /// <summary>
        /// Returns an object array holding attributes of attributeType or types derived from it,
        /// empty when there are none; the inherit flag is ignored by the runtime for properties and
        /// events.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetMemberAttributes(System.Object member,
            System.Type attributeType, System.Boolean inherit) =>
            ((System.Reflection.MemberInfo)member).GetCustomAttributes(attributeType, inherit);
        /// <summary>
        /// The Type read from IDatabaseMappedProperty.MemberOf can be compared with TypesEqual or
        /// TypesDiffer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type GetMappedPropertyMemberOf(System.Object mappedProperty) =>
            ((IDatabaseMappedProperty)mappedProperty).MemberOf;
        /// <summary>
        /// Type equality is exact: a subclass or an implemented interface differs from the base
        /// type, so a Page subtype compared with typeof(Page) differs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Boolean TypesDiffer(System.Type left,
            System.Type right) =>
            left != right;
        /// <summary>
        /// Pass a null index for an ordinary property; an index array is only for indexers. A null
        /// target works only for static properties, and an exception thrown by the getter arrives
        /// wrapped in TargetInvocationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetPropertyValue(System.Object property,
            System.Object target, System.Object index) =>
            ((System.Reflection.PropertyInfo)property).GetValue((System.Object)target, (System.Object[])index);
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetGuestObjectID(System.Object wrapper) =>
            ((IGuestObjectWrapper)wrapper).ID;
        /// <summary>
        /// This is the declared PropertyType, not the runtime type of the stored value: a property
        /// declared as object that holds a string reports object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type GetPropertyType(System.Object property) =>
            ((System.Reflection.PropertyInfo)property).PropertyType;
        /// <summary>
        /// The negation of TypesDiffer, with the same exact-match rule and no check for
        /// assignability.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Boolean TypesEqual(System.Type left,
            System.Type right) =>
            left == right;
        /// <summary>
        /// NewRow builds a Detached row with the table's columns and their default values; it is
        /// not in Rows until AddRow adds it, so its values can be filled in first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object CreateNewRow(System.Object table) =>
            ((System.Data.DataTable)table).NewRow();
        /// <summary>
        /// Adding puts the row into the Added state, so UpdateTable will insert it; a row created
        /// by another table, or one already in this table, throws ArgumentException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddRow(System.Object rows, System.Object row) =>
            ((System.Data.DataRowCollection)rows).Add(
            (System.Data.DataRow)row);
        /// <summary>
        /// Copies the list, so later changes to the list do not reach the array; an empty list
        /// gives a zero-length array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object StringListToArray(System.Object list) =>
            ((System.Collections.Generic.List<System.String>)list).ToArray();
        /// <summary>
        /// Join(", ", {"a", "b"}) gives "a, b"; an empty array gives "", null elements become empty
        /// strings, and a null separator acts as empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object JoinStrings(System.Object separator,
            System.Object values) =>
            System.String.Join((System.String)separator, (System.String[])values);
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokePublishGuestObjects(System.Object owner) =>
            ((global::Esnek.BLL.IHasGuestObjects)owner).PublishGuestObjects();
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetStringListCount(System.Object list) =>
            ((System.Collections.Generic.List<System.String>)list).Count;
        /// <summary>
        /// Trim removes only the listed characters and only at both ends: "//a/b//" trimmed of '/'
        /// gives "a/b". A null or empty char array trims white space instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object TrimChars(System.Object text, System.Object trimChars) =>
            ((System.String)text).Trim((System.Char[])trimChars);
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeUnpublishGuestObjects(System.Object owner) =>
            ((global::Esnek.BLL.IHasGuestObjects)owner).UnpublishGuestObjects();
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeDeleteGuestObjects(System.Object owner) =>
            ((global::Esnek.BLL.IHasGuestObjects)owner).DeleteGuestObjects();
        /// <summary>
        /// This count is the smallest array length CopyHashSetTo accepts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetHashSetCount(System.Object set) =>
            ((System.Collections.Generic.HashSet<System.String>)set).Count;
        /// <summary>
        /// CopyTo fills the target from index 0; an array shorter than the set throws
        /// ArgumentException, so size it with GetHashSetCount first. HashSet has no defined order,
        /// so the array order carries no meaning.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CopyHashSetTo(System.Object set, System.Object target) =>
            ((System.Collections.Generic.HashSet<System.String>)set).CopyTo((System.String[])target);
        /// <summary>
        /// SiteGlobals.CacheEnabled is read on each call, so a change to the flag shows on the next
        /// call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Boolean IsCacheEnabled() =>
            SiteGlobals.CacheEnabled;
        /// <summary>
        /// The caches are cleared under the lock SiteGlobals reads and fills them under.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearZoneCache(System.Object cache)
        {
            // Dictionary does not support a write alongside other access, so Clear runs inside the
            // dictionary's own monitor; a null cache makes lock throw ArgumentNullException.
            lock (cache)
                ((System.Collections.Generic.Dictionary<System.String, ZoneCache>)cache).Clear();
        }
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearChildZonesCache(System.Object cache)
        {
            // Same pattern for the ChildZonesCache entries; a lock on any other object would not
            // exclude code that locks this dictionary.
            lock (cache)
                ((System.Collections.Generic.Dictionary<System.String, ChildZonesCache>)cache).Clear();
        }
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearBoundIDCache(System.Object cache)
        {
            // Same pattern for the BoundIDCache entries.
            lock (cache)
                ((System.Collections.Generic.Dictionary<System.String, BoundIDCache>)cache).Clear();
        }
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearZoneDictionary(System.Object zones)
        {
            // Same pattern for the Zone dictionary itself.
            lock (zones)
                ((System.Collections.Generic.Dictionary<System.String, global::Esnek.BLL.Zone>)zones).Clear();
        }
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetUriLeftPart(System.Object uri,
            System.UriPartial part) =>
            ((System.Uri)uri).GetLeftPart(part);
        /// <summary>
        /// DownloadString blocks until the whole response is read, decodes it with the client's
        /// Encoding, and throws WebException on a network failure or an error status.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeDownloadString(System.Object client, System.Object address) =>
            ((System.Net.WebClient)client).DownloadString((System.String)address);
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetProfileUserName(System.Object profile) =>
            ((UserProfile)profile).UserName;
        /// <summary>
        /// Integer counterpart of StringListToArray; the array is a copy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object IntListToArray(System.Object list) =>
            ((System.Collections.Generic.List<System.Int32>)list).ToArray();
        /// <summary>
        /// The ObjectTypes value comes back typed rather than boxed, so it can be compared
        /// directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ObjectTypes GetPageObjectType(System.Object page) =>
            ((global::Esnek.BLL.Page)page).ObjectType;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetPageListCount(System.Object pages) =>
            ((System.Collections.Generic.List<global::Esnek.BLL.Page>)pages).Count;
        /// <summary>
        /// SortNo is returned as an int; GetPartSortNo and GetZoneSortNo read the same kind of
        /// value for parts and zones.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetPageSortNo(System.Object page) =>
            ((global::Esnek.BLL.Page)page).SortNo;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetPagePath(System.Object page) =>
            ((global::Esnek.BLL.Page)page).Path;
        /// <summary>
        /// Returns the zero-based position of the last occurrence or -1: "a/b/c" with '/' gives 3,
        /// so SubstringFrom at 4 yields "c"; "abc" gives -1, and SubstringFrom at 0 then returns
        /// the whole string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 LastIndexOfChar(System.Object text, System.Char value) =>
            ((System.String)text).LastIndexOf(value);
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetPageTitle(System.Object page) =>
            ((global::Esnek.BLL.Page)page).Title;
        /// <summary>
        /// The ControlCollection holds only direct children, not deeper descendants.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetControls(System.Object control) =>
            ((System.Web.UI.Control)control).Controls;
        /// <summary>
        /// A command created from this connection can run only after it is opened; CloseConnection
        /// ends the session.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void OpenConnection(System.Object connection) =>
            ((System.Data.Common.DbConnection)connection).Open();
        /// <summary>
        /// DbDataAdapter.Fill opens the adapter's connection itself when it is closed and closes it
        /// afterwards, leaving an already open one open; it returns the number of rows added or
        /// refreshed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 FillTable(System.Object adapter,
            System.Object table) =>
            ((System.Data.Common.DbDataAdapter)adapter).Fill((System.Data.DataTable)table);
        /// <summary>
        /// The DataColumnCollection returned here is what AddColumn, GetCollectionEnumerator and
        /// GetCollectionCount take.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetTableColumns(System.Object table) =>
            ((System.Data.DataTable)table).Columns;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetColumnName(System.Object column) =>
            ((System.Data.DataColumn)column).ColumnName;
        /// <summary>
        /// DataType is the column's .NET type, such as System.Int64 or System.String, which
        /// AddColumn takes when copying a schema.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type GetColumnDataType(System.Object column) =>
            ((System.Data.DataColumn)column).DataType;
        /// <summary>
        /// Add creates and appends the column; a name already in the table throws
        /// DuplicateNameException, and rows already present get DBNull.Value in it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object AddColumn(System.Object columns,
            System.Object columnName, System.Type dataType) =>
            ((System.Data.DataColumnCollection)columns).Add((System.String)columnName, dataType);
        /// <summary>
        /// ItemArray builds a fresh array of the row's values in column order; editing the array
        /// does not change the row until SetItemArray writes it back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetItemArray(System.Object row) =>
            ((System.Data.DataRow)row).ItemArray;
        /// <summary>
        /// Array.Clone is shallow: a new array of the same length holding the same element
        /// references.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object CloneArray(System.Object array) =>
            ((System.Array)array).Clone();
        /// <summary>
        /// Values are assigned to columns in order; an array longer than the column count throws
        /// ArgumentException, and a null element leaves that column's value unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetItemArray(System.Object row, System.Object items) =>
            ((System.Data.DataRow)row).ItemArray = (System.Object[])items;
        /// <summary>
        /// The SQLiteCommand returned is already bound to this connection, so SetCommandConnection
        /// is not needed for it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeCreateCommand(System.Object connection) =>
            ((System.Data.SQLite.SQLiteConnection)connection).CreateCommand();
        /// <summary>
        /// Setting the text runs nothing; it runs only through InvokeExecuteScalar or
        /// InvokeExecuteNonQuery.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetCommandText(System.Object command, System.Object commandText) =>
            ((System.Data.Common.DbCommand)command).CommandText = (System.String)commandText;
        /// <summary>
        /// ExecuteScalar returns the first column of the first row, null when the query yields no
        /// rows, and DBNull.Value when that cell is NULL; ConvertToInt32 maps null to 0 but throws
        /// for DBNull.Value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeExecuteScalar(System.Object command) =>
            ((System.Data.Common.DbCommand)command).ExecuteScalar();
        /// <summary>
        /// Update writes rows in the Added, Modified or Deleted state through the adapter's insert,
        /// update and delete commands and returns the number of rows affected; a changed row with
        /// no matching command throws InvalidOperationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 UpdateTable(System.Object adapter,
            System.Object table) =>
            ((System.Data.Common.DbDataAdapter)adapter).Update((System.Data.DataTable)table);
        /// <summary>
        /// AcceptChanges marks every row Unchanged and drops deleted ones, so calling it before
        /// UpdateTable would leave nothing for the adapter to write.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AcceptTableChanges(System.Object table) =>
            ((System.Data.DataTable)table).AcceptChanges();
        /// <summary>
        /// Returns the number of rows changed by an INSERT, UPDATE or DELETE; the command's
        /// connection must be open.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 InvokeExecuteNonQuery(System.Object command) =>
            ((System.Data.Common.DbCommand)command).ExecuteNonQuery();
        /// <summary>
        /// AppendFormat returns the same StringBuilder, so the result can go straight into another
        /// append.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object AppendFormatWithThreeArguments(System.Object builder,
            System.Object format, System.Object first, System.Object second, System.Object third) =>
            ((System.Text.StringBuilder)builder).AppendFormat((System.String)format, first, second, third);
        /// <summary>
        /// OwnerID, SortNo, ZoneContainerID, ObjectType and PageID are read through ZoneBase, so
        /// any zone subtype is accepted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetZoneOwnerID(System.Object zone) =>
            ((ZoneBase)zone).OwnerID;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetZoneSortNo(System.Object zone) =>
            ((ZoneBase)zone).SortNo;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetZoneContainerID(System.Object zone) =>
            ((ZoneBase)zone).ZoneContainerID;
        /// <summary>
        /// Sort is a column list such as "SortNo ASC"; an empty filter matches every current row,
        /// and the array comes back in the sort order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object SelectSortedRows(System.Object table,
            System.Object filter, System.Object sort) =>
            ((System.Data.DataTable)table).Select((System.String)filter, (System.String)sort);
        /// <summary>
        /// GetFileName("dir/sub/file.txt") gives "file.txt"; a path ending in a separator gives "",
        /// and null gives null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetFileName(System.Object path) =>
            System.IO.Path.GetFileName((System.String)path);
        /// <summary>
        /// Regex.Replace replaces every match; in the replacement "$1" inserts group 1 and "$$" a
        /// literal dollar sign.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object RegexReplace(System.Object regex,
            System.Object input, System.Object replacement) =>
            ((System.Text.RegularExpressions.Regex)regex).Replace((System.String)input, (System.String)replacement);
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeGetNormalizedUrl(System.Object url) =>
            CommonMethods.GetNormalizedUrl((System.String)url);
        /// <summary>
        /// String.Replace is ordinal, case-sensitive and replaces every occurrence; an empty
        /// oldValue throws ArgumentException, and a null newValue removes the matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object ReplaceString(System.Object text, System.Object oldValue,
            System.Object newValue) =>
            ((System.String)text).Replace((System.String)oldValue, (System.String)newValue);
        /// <summary>
        /// The arguments must be a real object array, which is spread into the format placeholders
        /// in order; a null array throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object AppendFormatWithArray(System.Object builder,
            System.Object format, System.Object arguments) =>
            ((System.Text.StringBuilder)builder).AppendFormat((System.String)format, (System.Object[])arguments);
        /// <summary>
        /// Close can be called on an already closed connection without error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseConnection(System.Object connection) =>
            ((System.Data.Common.DbConnection)connection).Close();
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ObjectTypes GetZoneObjectType(System.Object zone) =>
            ((ZoneBase)zone).ObjectType;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetZonePageID(System.Object zone) =>
            ((ZoneBase)zone).PageID;
        /// <summary>
        /// Count of a List&lt;Part&gt;; GetZoneListCount does the same for a List&lt;Zone&gt;.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetPartListCount(System.Object parts) =>
            ((System.Collections.Generic.List<global::Esnek.BLL.Part>)parts).Count;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetPartSortNo(System.Object part) =>
            ((global::Esnek.BLL.Part)part).SortNo;
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Int32 GetZoneListCount(System.Object zones) =>
            ((System.Collections.Generic.List<Zone>)zones).Count;
        /// <summary>
        /// HttpServerUtility from the context, which InvokeMapPath takes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetServer(System.Object context) =>
            ((System.Web.HttpContext)context).Server;
        /// <summary>
        /// MapPath resolves a virtual path such as "~/App_Data" against the application root; a
        /// path outside the application throws HttpException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeMapPath(System.Object server, System.Object path) =>
            ((System.Web.HttpServerUtility)server).MapPath((System.String)path);
        /// <summary>
        /// Combine("base", "db.sqlite") joins the parts with the platform separator; if the second
        /// part is rooted, the first is dropped and the second returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object CombinePath(System.Object first, System.Object second) =>
            System.IO.Path.Combine((System.String)first, (System.String)second);
        /// <summary>
        /// CreateFile writes a zero-byte file that SQLite turns into a database on first open; a
        /// file already at that path is truncated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CreateDatabaseFile(System.Object fileName) =>
            System.Data.SQLite.SQLiteConnection.CreateFile((System.String)fileName);
        /// <summary>
        /// Needed for commands not made by InvokeCreateCommand; the connection still has to be
        /// opened before execution.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetCommandConnection(System.Object command, System.Object connection) =>
            ((System.Data.SQLite.SQLiteCommand)command).Connection = (System.Data.SQLite.SQLiteConnection)connection;
        /// <summary>
        /// CreateDirectory also creates missing parent folders and does nothing when the folder
        /// exists; it returns a DirectoryInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeCreateDirectory(System.Object path) =>
            System.IO.Directory.CreateDirectory((System.String)path);
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object InvokeStripHtmlTags(System.Object html) =>
            CommonMethods.StripHtmlTags((System.String)html);
        /// <summary>
        /// Matches is evaluated lazily while enumerated; no match gives an empty collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetRegexMatches(System.Object regex,
            System.Object input) =>
            ((System.Text.RegularExpressions.Regex)regex).Matches((System.String)input);
        /// <summary>
        /// The enumerator yields Match objects through EnumeratorMoveNext and GetEnumeratorCurrent,
        /// in order of position in the input.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Object GetMatchEnumerator(System.Object matches) =>
            ((System.Text.RegularExpressions.MatchCollection)matches).GetEnumerator();
    }
}
