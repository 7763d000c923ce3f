/*
 * Builds query strings over the CI_INFOOBJECTS, CI_SYSTEMOBJECTS and CI_APPOBJECTS tables: a fixed
 * relations query, a query for one ID, or queries for many CUIDs or IDs taken from a dictionary's
 * keys or from a set. The four map and set methods delegate to two private builders, which join
 * the keys into an IN list, can keep only keys whose dictionary value is null, and return null
 * when no key is left.
 */
using System;
using System.Collections;
using System.Text;
using BusinessObjects.Enterprise.Lib.Collections;

namespace BusinessObjects.Enterprise.Biar
{
	public class QueryHelper
	{

		/// <summary>
		/// Returns the query for the relations. With properties "SI_RELATION_CHILDREN_MEMBERS_PROPERTY,SI_RELATION_CHILDREN_MEMBERS_ATTRIBUTE_PROPERTY, SI_RELATION_PARENTS_PROPERTY,SI_RELATION_PARENTS_ATTRIBUTE_PROPERTY, SI_RELATION_DYNAMIC_PROPERTIES,SI_RELATION_ADD_CHILDREN_MEMBERS_PROPERTY,SI_RELATION_DELETE_CHILDREN_MEMBERS_PROPERTY, SI_RELATION_ADD_PARENTS_AS_MEMBER_PROPERTY,SI_RELATION_DELETE_PARENTS_PROPERTY".
		/// </summary>
		internal static string RelationsQuery
		{
			get { return "SELECT SI_RELATION_CHILDREN_MEMBERS_PROPERTY,SI_RELATION_CHILDREN_MEMBERS_ATTRIBUTE_PROPERTY,SI_RELATION_PARENTS_PROPERTY,SI_RELATION_PARENTS_ATTRIBUTE_PROPERTY,SI_RELATION_DYNAMIC_PROPERTIES,SI_RELATION_ADD_CHILDREN_MEMBERS_PROPERTY,SI_RELATION_DELETE_CHILDREN_MEMBERS_PROPERTY,SI_RELATION_ADD_PARENTS_AS_MEMBER_PROPERTY,SI_RELATION_DELETE_PARENTS_PROPERTY  FROM CI_SYSTEMOBJECTS WHERE SI_PARENTID=46";}
		}

		/// <summary>
		/// idString is appended without quoting or escaping, so it must already be the literal ID
		/// text.
		/// </summary>
		internal static string getSingleObjectQuery(string properties, string idString) 
		{
			return "SELECT " + properties + 
				" FROM CI_INFOOBJECTS,CI_SYSTEMOBJECTS,CI_APPOBJECTS " +
				"WHERE SI_HIDDEN_OBJECT IN (0,1) AND SI_ID=" +  idString;
		}

		private static string buildCuidIteratorQuery(IEnumerator cIt, bool onlyNulls, IDictionary cuidMap, string  properties)
		{
			StringBuilder sb = new StringBuilder();
			while (cIt.MoveNext()) // if we are using only nulls, check that cuidMap[cuid] == null
			{
				String cuid = (String)cIt.Current;
				// With onlyNulls set, a key is kept only when cuidMap holds null for it, so
				// cuidMap must be non-null then; getCuidSetQuery passes null together with
				// onlyNulls false.
				if ((!onlyNulls || (onlyNulls && cuidMap[cuid]==null)))
				{
					if (sb.Length > 0) sb.Append(',');
					sb.Append('\'');
					// Doubling single quotes keeps a CUID that contains a quote inside its
					// literal, e.g. ab'c becomes 'ab''c'.
					sb.Append(cuid == null ? null : cuid.Replace("'", "''"));
					sb.Append('\'');
				}
			}
			// An empty enumerator, or one whose keys were all skipped, yields null instead of a
			// query with an empty IN(); callers must check for null.
			if ( sb.Length == 0) return null;
			return "SELECT " + properties 
				+ " FROM CI_INFOOBJECTS,CI_SYSTEMOBJECTS,CI_APPOBJECTS "
				+ "WHERE SI_HIDDEN_OBJECT IN (0,1) AND SI_CUID IN(" + sb + ")";
		}
		
		internal static string getCuidMapQuery(System.Collections.IDictionary cuidMap, bool onlyNulls, string properties)
		{
			return buildCuidIteratorQuery(cuidMap.Keys.GetEnumerator(), onlyNulls,cuidMap, properties);
		}
		
		internal static string getCuidSetQuery(BusinessObjects.Enterprise.Lib.Collections.Set cuidSet, string properties)
		{
			return buildCuidIteratorQuery(cuidSet.GetEnumerator(),false, null, properties);
		}

		private static string buildIdIteratorQuery(IEnumerator cIt, bool onlyNulls, IDictionary idMap, string properties)
		{
			StringBuilder sb = new StringBuilder();
			while (cIt.MoveNext()) // if we are using only nulls, check that idMap[id] == null
			{
				// Keys are unboxed as int, so a dictionary with keys of another type throws
				// InvalidCastException here.
				int id = (int)cIt.Current;
				if ((!onlyNulls || (onlyNulls && idMap[id]==null)))
				{
					if (sb.Length > 0) sb.Append(',');
					sb.Append(id.ToString());
				}
			}
			if ( sb.Length == 0) return null;
			return "SELECT " + properties 
				+ " FROM CI_INFOOBJECTS,CI_SYSTEMOBJECTS,CI_APPOBJECTS "
				+ "WHERE SI_HIDDEN_OBJECT IN (0,1) AND SI_ID IN(" + sb + ")";			
		}
		
		/// <summary>
		/// Every key is queried, whatever its value in idMap.
		/// </summary>
		internal static string getIdMapQuery(System.Collections.IDictionary idMap, string properties)
		{
			return buildIdIteratorQuery(idMap.Keys.GetEnumerator(), false, null, properties);
		}

		internal static string getIdMapQuery(System.Collections.IDictionary idMap, bool onlyNulls, string properties)
		{
			return buildIdIteratorQuery(idMap.Keys.GetEnumerator(), onlyNulls, idMap, properties);
		}


	}
}
