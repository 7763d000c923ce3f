/*
 * Rewrites object references during a BIAR import, where each reference arrives as a CUID and must
 * be replaced by the local numeric ID. Callers first register pending fixes, grouped by the
 * PropertyBag that holds them, and can move them with updateToNewParentBag when a bag is replaced.
 * updateRelationsForImport splits incoming relation arrays into add and delete collections, and
 * registers new fixes for the edges it copies. After that, updatePropertiesForImport or
 * updateAndRemovePropertiesForImport resolves every pending CUID in one InfoStore query and writes
 * the IDs back. The reverse direction, ID to CUID, is served from a cache with a query fallback,
 * and relation property names are mapped lazily to their add and delete counterparts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BusinessObjects.Enterprise.Lib.Api;
using CrystalDecisions.Enterprise;
using System.Collections;
using System.Runtime.InteropServices;
using BusinessObjects.Enterprise.Bizlogic.XSD;
using BusinessObjects.Enterprise.Lib.Exceptions;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Foundation.Logging;
using BusinessObjects.Enterprise.Bizlogic;
using BusinessObjects.Enterprise.Lib.Common;
using Property = CrystalDecisions.Enterprise.Property;

namespace BusinessObjects.Enterprise.Biar
{
    /// <summary>
    /// Instance state persists for the resolver's lifetime: maps and fix lists only grow or are
    /// trimmed by resolution, and nothing resets them between passes.
    /// </summary>
    internal class RelationResolver
    {
        /// <summary>
        /// One pending rewrite of the property propertyName inside parent, from the CUID in cuid to
        /// the resolved numeric ID; required decides whether an unresolved CUID is reported or the
        /// property is deleted during cleanup.
        /// </summary>
        private class FixProperty
        {
            public PropertyBag parent;
            public string propertyName;
            public string cuid;
            public bool required;
            /// <summary>
            /// The base fix is always valid, so addFixProperty accepts every plain fix; subclasses
            /// can override this to refuse malformed input.
            /// </summary>
            public virtual bool Valid
            {
                get
                {
                    return true;
                }
            }

            public FixProperty(PropertyBag parentBag, string propName, string currentCuid, bool req)
            {
                parent = parentBag;
                propertyName = propName;
                cuid = currentCuid;
                required = req;
            }

            /// <summary>
            /// Overwrites the CUID text with the integer ID under the same property name.
            /// </summary>
            public virtual void updateProperty(int id)
            {
                parent.SetProperty(propertyName, id);
            }

            public virtual void deleteProperty()
            {
                // The "propertyName" can be either the regular propertyName, or an index into the relation array.
                // In the latter case, we have to use the index instead to remove the member

                int childRelationNameIndex = 0;

                // A name that does not parse leaves the index at 0, which selects the named delete
                // below.
                try
                {
                    childRelationNameIndex = Int32.Parse(propertyName);
                }
                catch (Exception)
                {
                   // No-op
                }

                // Numeric names are 1-based positions in the relation array, so "3" removes the
                // element at helper index 2; "0" and non-numeric names fall through to a delete by
                // property id.
                if (childRelationNameIndex > 0)
                {
                    PropertyArrayHelper relations = new PropertyArrayHelper(parent, InfoObjectPropertyList.total_i);
                    relations.Remove(childRelationNameIndex - 1);
                }
                else
                {
                    parent.delete(IDHelper.define(propertyName));
                }
            }
        }

        /// <summary>
        /// Fix for alias values shaped as a prefix, then ":#", then a reference: only the part
        /// after ":#" is resolved, and the prefix is kept.
        /// </summary>
        private class FixAliasProperty : FixProperty
        {
            bool isAliasCuid;
            string preFix;

            public override bool Valid
            {
                get
                {
                    return isAliasCuid;
                }
            }

            public FixAliasProperty(PropertyBag parentBag, string name, string aliasCuid, bool req)
                : base(parentBag, name, null, req)
            {
                // Requires at least one character before ":#", so a value starting with ":#" or
                // lacking it leaves isAliasCuid false, cuid null, and the fix is dropped by
                // addFixProperty. For example, "p:#XYZ" gives preFix "p:#" and cuid "XYZ".
                int aliasColonIndex = aliasCuid.IndexOf(":#");
                if (aliasColonIndex > 0)
                {
                    // isAliasCuid is true if the string contains ":#"
                    preFix = aliasCuid.Substring(0, aliasColonIndex + 2);
                    cuid = aliasCuid.Substring(aliasColonIndex + 2);
                    isAliasCuid = true;
                }
            }

            /// <summary>
            /// Rebuilds the alias with the resolved ID, e.g. preFix "p:#" and id 57 give "p:#57".
            /// </summary>
            public override void updateProperty(int id)
            {
                parent.SetProperty(propertyName, preFix + id.ToString());
            }
        }

        /// <summary>
        /// Fix whose update writes nothing: it exists so its CUID is queued for resolution and,
        /// when unresolved during cleanup, the entry is deleted (it is never required).
        /// </summary>
        private class FixAttributes : FixProperty
        {
            public FixAttributes(PropertyBag parentBag, string name, string cuid, bool required)
                : base(parentBag, name, cuid, required)
            {
            }

            public override void updateProperty(int id)
            {
            }
        }

        /// <summary>
        /// An edge counts as having attributes when its bag or sub-property collection holds more
        /// than one entry, i.e. something besides its ID; plain int or string edges return false.
        /// </summary>
        private static bool RelationHasAttributes(Object r)
        {
            if (r is PropertyBag && ((PropertyBag)r).Count > 1)
                return true;
            else if (r is Property) {
                Properties attributes = ((Property)r).Properties;
                return attributes != null && attributes.Count > 1;
            } else
                return false;
        }

        /// <summary>
        /// Linear search comparing by GetID; Object.Equals means a boxed int never matches a string
        /// with the same digits.
        /// </summary>
        private static bool RelationExistsIn(Object r, PropertyArrayHelper relations)
        {
            Object id = GetID(r);
            foreach (Object t in relations) {
                if (id.Equals(GetID(t)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The COM collection is 1-based with its size in SI_TOTAL, so members are read by keys "1"
        /// through the total.
        /// </summary>
        private static bool RelationExistsIn(Object r, Properties col)
        {
            Object id = GetID(r);
            int count = (int)col["SI_TOTAL"].Value;
            for (int i = 1; i <= count; i++) {
                if (id.Equals(GetID(col[i.ToString()])))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Normalises the three edge forms to a comparable key: a bag yields its id item, a COM
        /// Property yields its SI_ID sub-property, and a raw value (int ID or CUID string) is
        /// returned as is.
        /// </summary>
        private static Object GetID(Object r)
        {
            if (r is PropertyBag)
                return ((PropertyBag)r).getItem(InfoObjectPropertyList.id_i).Value;
            else if (r is Property)
                return ((Property)r).Properties["SI_ID"].Value;
            else
                return r;
        }
        /// <summary>
        /// Relation property name to its "add" property name; null means not yet loaded by
        /// getRelationInfoObjects.
        /// </summary>
        System.Collections.IDictionary relPropAddMap = null;
        /// <summary>
        /// Relation property name to its "delete" property name, filled together with
        /// relPropAddMap.
        /// </summary>
        System.Collections.IDictionary relPropDelMap = null;
        /// <summary>
        /// CUID to boxed int ID; a key with a null value marks a CUID registered but not yet
        /// resolved.
        /// </summary>
        System.Collections.IDictionary cuidToIdMap = new Hashtable(100);
        /// <summary>
        /// ID, as a decimal string, to CUID; used as a cache by getCuid.
        /// </summary>
        System.Collections.IDictionary idToCuidMap = new Hashtable(100);
        /// <summary>
        /// CUIDs seeded at construction, reported by isFixedCuid.
        /// </summary>
        Set fixedCuids = new Set(50);
        /// <summary>
        /// Parent PropertyBag to ArrayList of FixProperty awaiting a resolved ID.
        /// </summary>
        Hashtable fixProperties = new Hashtable();
        /// <summary>
        /// Parent PropertyBag to ArrayList of relation fixes processed by updateRelationsForImport.
        /// </summary>
        Hashtable fixRelations = new Hashtable();
        InfoStore infoStore;
        BiarOptions m_options;

        /// <summary>
        /// Seeds the fixed mappings before any lookup, so those IDs and CUIDs resolve without
        /// querying.
        /// </summary>
        internal RelationResolver(InfoStore infoSt, BiarOptions options)
        {
            infoStore = infoSt;
            m_options = options;
            addFixedCuids();
        }

        /// <summary>
        /// Returns the plugin Kind for a ProgID; a null ProgID or a COM failure returns the input
        /// unchanged.
        /// </summary>
        internal virtual string getKindForProgid(string progid)
        {
            try
            {
                if (progid != null)
                {
                    using (PluginManager pm = infoStore.PluginManager)
                    using (PluginInfo info = pm.GetPluginInfo(progid))
                        return info.Kind;
                }
            }
            catch (COMException)
            {
            }
            return progid;
        }

        /// <summary>
        /// Inverse of getKindForProgid with the same fallback: null or a COM failure returns the
        /// input unchanged.
        /// </summary>
        internal virtual string getProgidForKind(string kind)
        {
            try
            {
                if (kind != null)
                {
                    using (PluginManager pm = infoStore.PluginManager)
                    using (PluginInfo info = pm.GetPluginInfo(kind))
                       return info.ProgID;
                }
            }
            catch (COMException)
            {
            }
            return kind;
        }


        /// <summary>
        /// Loads the name maps on first use; true only for names that are keys of the add map,
        /// hard-coded group names included.
        /// </summary>
        internal bool isRelationProperty(String propName)
        {
            getRelationInfoObjects();
            return relPropAddMap.Contains(propName);
        }

        internal virtual bool isFixedCuid(String cuid)
        {
            return fixedCuids.Contains(cuid);
        }

        /// <summary>
        /// The first CUID seen for an ID is kept and later ones are ignored, unlike addId, which
        /// overwrites; objects whose CUID cannot be read are skipped.
        /// </summary>
        internal virtual void addCuid(InfoObject io)
        {
            String idStr = io.ID.ToString();
            String cuid;
            try
            {
                cuid = io.CUID;
                // Add to the cuidMap if it hasn't been added already
                if (!idToCuidMap.Contains(idStr))
                    idToCuidMap[idStr] = cuid;
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// Overwrites any existing entry, including a null pending marker, so a CUID learned here
        /// needs no query in resolveCuids.
        /// </summary>
        internal virtual void addId(InfoObject io)
        {
            int idInt = io.ID;
            try
            {
                string cuid = io.CUID;
                cuidToIdMap[cuid] = idInt;
            }
            catch (COMException)
            {
                // ignore
            }
        }

        /// <summary>
        /// A property with a null value yields an empty string without querying.
        /// </summary>
        internal virtual String getCuid(BusinessObjects.Enterprise.Lib.Properties.Property idProp)
        {
            Object id = idProp.Value;
            if (id == null)
                return "";
            String idString = id.ToString();
            return getCuid(idString);
        }

        internal virtual String getCuid(int id)
        {
            String idString = Convert.ToString(id);
            return getCuid(idString);
        }

        /// <summary>
        /// Inverse of the alias form: "p:#57" becomes "p:#" plus the CUID of 57. When the ID is
        /// unknown, getCuid returns "", leaving only the prefix. Values without ":#" after a first
        /// character are returned unchanged.
        /// </summary>
        internal virtual String getAliasCuid(BusinessObjects.Enterprise.Lib.Properties.Property aliasIdProp)
        {
            String aliasCuid = aliasIdProp.Value.ToString();
            int aliasColonIndex = aliasCuid.IndexOf(":#");

            if (aliasColonIndex > 0)
            {
                String preFix = aliasCuid.Substring(0, aliasColonIndex + 2);
                String aliasIdString = aliasCuid.Substring(aliasColonIndex + 2);

                return preFix + getCuid(aliasIdString);
            }
            else
                return aliasCuid;
        }

        /// <summary>
        /// Checks the cache, then queries the store for that ID. Only found CUIDs are cached, so an
        /// unknown ID returns "" and is queried again on the next call.
        /// </summary>
        private String getCuid(String idString)
        {
            String cuid = (String)idToCuidMap[idString];
            if (cuid == null)
            {
                // no id to cuid found, query for it
                cuid = "";
                try
                {
                    using (InfoObjects ios = infoStore.Query(QueryHelper.getSingleObjectQuery(InfoObjectPropertyList.cuid, idString)))
                    {
                        if (ios.Count > 0)
                        {
                            // The InfoObjects collection is 1-based, so index 1 is the first
                            // result.
                            using (InfoObject io = ios[1])
                            {
                                cuid = io.CUID;
                                idToCuidMap[idString] = cuid;
                            }
                        }
                    }

                }
                catch (COMException ce)
                {
                    // COM failures are rethrown wrapped, unlike the Kind lookups, which swallow
                    // them.
                    throw new XSDException.CESDKException(ce);
                }
            }
            return cuid;
        }

        /// <summary>
        /// Adds a pending marker without overwriting an ID already known.
        /// </summary>
        internal virtual void addCuidToResolve(String cuid)
        {
            if (!cuidToIdMap.Contains(cuid))
                cuidToIdMap[cuid] = null;
        }

        /// <summary>
        /// Returns -1 for a null CUID, an unknown CUID, or one registered but not yet resolved.
        /// </summary>
        internal virtual int findIdFromCuid(String cuid)
        {
            if (cuid == null)
                return -1;

            Object id = cuidToIdMap[cuid];
            if (id == null)
                return -1;

            return (int)id;
        }

        internal void addIdToUpdate(PropertyBag parentBag, String propName, String cuid, bool isRequired)
        {
            FixProperty prop = new FixProperty(parentBag, propName, cuid, isRequired);
            addFixProperty(prop);
        }

        internal void addAliasToUpdate(PropertyBag parentBag, String propName, String cuid, bool isRequired)
        {
            FixProperty prop = new FixAliasProperty(parentBag, propName, cuid, isRequired);
            addFixProperty(prop);
        }

        internal void addAttributesToUpdate(PropertyBag parentBag, String propName, String cuid)
        {
            FixProperty prop = new FixAttributes(parentBag, propName, cuid, false);
            addFixProperty(prop);
        }

        /// <summary>
        /// Invalid fixes (malformed aliases) are dropped silently. Grouping by parent bag lets
        /// updateToNewParentBag move all fixes of a bag at once, and the CUID is queued for the
        /// next resolveCuids.
        /// </summary>
        private void addFixProperty(FixProperty fix)
        {
            if (fix.Valid)
            {
                ArrayList a = (ArrayList)fixProperties[fix.parent];
                if (a == null)
                {
                    a = new ArrayList();
                    fixProperties[fix.parent] = a;
                }
                a.Add(fix);

                // Add an entry in the cuidToIdMap if it isn't already found
                if (!cuidToIdMap.Contains(fix.cuid))
                    cuidToIdMap[fix.cuid] = null;
            }
        }

        /// <summary>
        /// Relation fixes carry no CUID and are not added to cuidToIdMap; repeated calls append
        /// duplicate entries for the same name.
        /// </summary>
        internal virtual void addRelationToUpdate(PropertyBag parentBag, String relationName, bool isRequired)
        {
            ArrayList a = (ArrayList)fixRelations[parentBag];
            if (a == null)
                fixRelations[parentBag] = a = new ArrayList();

            // The cuid part of the fixRelation isn't used for relations, not needed
            FixProperty prop = new FixProperty(parentBag, relationName, null, isRequired);
            a.Add(prop);
        }

        /// <summary>
        /// Unlike getKindForProgid, a COM failure here propagates as a CESDKException rather than
        /// returning a default.
        /// </summary>
        internal virtual string findObjectType(int obType)
        {
            try
            {

                using (PluginManager pm = infoStore.PluginManager)
                using (PluginInfo info = pm.GetPluginInfo(obType ))
                    return info.Kind;
            }
            catch (COMException ce)
            {
                throw new XSDException.CESDKException(ce);
            }
        }

        /// <summary>
        /// Repoints each fix to the new bag. required is only ever raised, never lowered. When
        /// oldBag equals newParentBag, only the flags change, which is how the required marking in
        /// updateRelationsForImport works.
        /// </summary>
        private void updateToNewParentBagHelper(Hashtable parentFix, PropertyBag oldBag, 
            PropertyBag newParentBag, bool parentRequired)
        {
            ArrayList a = (ArrayList)parentFix[oldBag];
            if (a != null)
            {
                foreach (FixProperty fp in a)
                {
                    if (parentRequired && (!fp.required))
                        fp.required = true;
                    fp.parent = newParentBag;
                }
                if (!Object.Equals(oldBag, newParentBag))
                {
                    parentFix.Remove(oldBag);
                    parentFix[newParentBag] = a;
                }
            }
        }

        internal virtual void updateToNewParentBag(PropertyBag oldBag, PropertyBag newParentBag, bool parentRequired)
        {
            updateToNewParentBagHelper(fixProperties, oldBag, newParentBag, parentRequired);
            updateToNewParentBagHelper(fixRelations, oldBag, newParentBag, parentRequired);
        }

        /// <summary>
        /// Falls back to the regular name when no add mapping exists, so callers can detect a
        /// distinct add property by comparing the two strings.
        /// </summary>
        private String getAddPropertyName(String regularPropName)
        {
            // get the infoobject representing a relation here
            getRelationInfoObjects();
            String addname = (String)relPropAddMap[regularPropName];
            if (addname == null)
                return regularPropName;
            return addname;
        }

        /// <summary>
        /// Same fallback rule as getAddPropertyName, for the delete name.
        /// </summary>
        private String getDelPropertyName(String regularPropName)
        {
            getRelationInfoObjects();
            String name = (String)relPropDelMap[regularPropName];
            if (name == null)
                return regularPropName;
            return name;
        }

        /// <summary>
        /// Sends one query built from the whole map and fills in the ID for every CUID returned;
        /// CUIDs not found keep their null marker. A null query or an empty result leaves the map
        /// unchanged.
        /// </summary>
        internal virtual void resolveCuids()
        {
            try
            {
                string query = QueryHelper.getCuidMapQuery(cuidToIdMap,true,"SI_ID,SI_CUID");

                if (query == null)
                    return;

                using (InfoObjects objs = infoStore.Query(query))
                {
                    if (objs.Count == 0)
                        return;

                    foreach (InfoObject io in objs )
                    {
                        using (io)
                        {
                            cuidToIdMap[io.CUID] = io.ID;
                        }
                    }
                }
            }
            catch (COMException ce)
            {
                throw new XSDException.CESDKException(ce);
            }
        }

        /// <summary>
        /// Applies resolved IDs and removes those fixes from their lists, so a later pass does not
        /// reapply them. Unresolved fixes stay in the lists; with cleanupMissing false they wait
        /// for another pass. With it true, optional ones are deleted and required ones have their
        /// CUIDs returned, e.g. an optional fix on "SI_X" with an unknown CUID deletes SI_X.
        /// </summary>
        private Set resolveProperties(bool cleanupMissing)
        {
            Set missingCuids = new Set();
            ArrayList delFixes = new ArrayList();
            Set deletedFixes = new Set();
            foreach (ArrayList al in fixProperties.Values)
            {
                ArrayList toDelete = new ArrayList();
                foreach (FixProperty fix in al)
                {
                    Object o = cuidToIdMap[fix.cuid];
                    if (o != null)
                    {
                        int id = (int)o;
                        fix.updateProperty(id);
                        toDelete.Add(fix);
                    }
                    else if (cleanupMissing)
                    {
                        if (!fix.required)
                        {
                            // Guards against queueing the same fix object twice.
                            if (!deletedFixes.Contains(fix))
                            {
                                deletedFixes.Add(fix);
                                delFixes.Add(fix);
                            }
                        }
                        else
                            missingCuids.Add(fix.cuid);
                    }
                }

                foreach (FixProperty fix in toDelete)
                    al.Remove(fix);
            }

            // delete from the end
            int last = delFixes.Count;
            // Reverse order of collection: when positional fixes in one array were queued in
            // ascending order, e.g. "2" then "5", position 5 is removed before 2.
            for (int j = last - 1; j >= 0; j--)
            {
                ((FixProperty)delFixes[j]).deleteProperty();
            }
            return missingCuids;
        }

        /// <summary>
        /// For each registered relation, finds the object already in the store by the parent's CUID
        /// and reads its current members. It then rewrites the incoming relation as separate add
        /// and delete collections, or marks it required when no split is possible. It must run
        /// before the property passes, because copyRelationEdge registers new fixes that those
        /// passes resolve.
        /// </summary>
        internal virtual void updateRelationsForImport(Hashtable cuidToInfoObjectMap)
        {
            foreach ( ArrayList al in fixRelations.Values)
            {
                foreach (FixProperty fix in al)
                {
                    String addPropName = fix.propertyName;
                    Properties existingRelationProps = null;
                    String parentCuid = fix.parent.GetString(InfoObjectPropertyList.cuid);
                    InfoObject existingIObj = (InfoObject)cuidToInfoObjectMap[parentCuid];
                    if (existingIObj != null)
                    {
                        try
                        {
                            Property relationProp = existingIObj.Properties[addPropName];
                            if (relationProp != null)
                                existingRelationProps = relationProp.Properties;
                        }
                        catch (COMException)
                        {
                        }
                    }

                    String addName = getAddPropertyName(addPropName);
                    String delName = getDelPropertyName(addPropName);
                    // A split happens only when both the add and delete names differ from the
                    // relation's own name and the options do not ask for non-delta relation
                    // import.
                    if (!addPropName.Equals(addName) && !addPropName.Equals(delName) && !XMLOptions.isImportRelationsNotDelta(m_options))
                    {
                        // relationship
                        // Why do we do this?  b/c we don't know if we use the ADDNAME propertyName or the delName to set relationships
                        // in the RelationshipArrayWriter.  We need to split it out here.
                        PropertyBag relationsPB = fix.parent.GetPropertyBag(addPropName);
                        PropertyBag relationsAddPB = fix.parent.GetPropertyBag(addName);
                        // Make sure we're only looking at valid relationships...
                        PropertyBag relationsDelPB = fix.parent.GetPropertyBag(delName);
                        if (relationsPB == null)
                            continue;
                        PropertyArrayHelper relations = new PropertyArrayHelper(relationsPB, InfoObjectPropertyList.total_i);
                        ArrayList relAdds = new ArrayList();
                        ArrayList relDels = new ArrayList();
                        for (int i = 0; i < relations.size(); i++)
                        {
                            Object r = relations.get(i);
                            // An incoming edge is added when nothing exists on the target, when it
                            // carries attributes (always re-sent), or when its ID is not already a
                            // member.
                            if (existingRelationProps == null || RelationHasAttributes(r) ||
                                ((existingRelationProps != null) && !RelationExistsIn(r, existingRelationProps)))
                                relAdds.Add(r);
                        }
                        // Existing members missing from the incoming array are scheduled for
                        // deletion by their ID.
                        if (existingRelationProps != null)
                        {
                            int count = (int)existingRelationProps["SI_TOTAL"].Value;
                            for (int i = 1; i <= count; i++)
                            {
                                Object r = existingRelationProps[i.ToString()].Value;
                                if (!RelationExistsIn(r, relations))
                                    relDels.Add(GetID(r));
                            }
                        }
                        if (relAdds.Count != 0)
                        {
                            // The add collection is created on demand as a relation-ID collection,
                            // so an empty diff creates no property.
                            if (relationsAddPB == null)
                            {
                                XMLImportPropertyBag edge = new XMLImportPropertyBag();
                                edge.SetCollectionAttributes(XSDType.RELATION_ID);
                                relationsAddPB = fix.parent.addItem(addName, edge, 0).PropertyBag;
                            }
                            PropertyArrayHelper relationsAdd = new PropertyArrayHelper(relationsAddPB, InfoObjectPropertyList.total_i);
                            for (int i = 0; i < relAdds.Count; i++)
                            {
                                copyRelationEdge(relAdds[i], relationsAddPB, relationsAdd);
                            }
                        }

                        if (relDels.Count != 0)
                        {
                            if (relationsDelPB == null)
                            {
                                XMLImportPropertyBag edge = new XMLImportPropertyBag();
                                edge.SetCollectionAttributes(XSDType.RELATION_ID);
                                relationsDelPB = fix.parent.addItem(delName, edge, 0).PropertyBag;
                            }
                            PropertyArrayHelper relationsDel = new PropertyArrayHelper(relationsDelPB, InfoObjectPropertyList.total_i);
                            for (int i = 0; i < relDels.Count; i++)
                            {
                                copyRelationEdge(relDels[i], relationsDelPB, relationsDel);
                            }
                        }
                    }
                    else if (fix.required)
                    {
                        // The only reason that we reach this case is if relationship information is missing from the infoobject
                        // due to a bug in the SDK.  The relation is marked as required so that it
                        // gets put into a later stage of import.
                        PropertyBag rels = fix.parent.GetPropertyBag(addPropName);
                        // Passing the same bag as old and new only raises the required flag on
                        // fixes registered under this relation bag, so cleanup reports them
                        // instead of deleting them.
                        updateToNewParentBag(rels, rels, true);
                    }

                    // If the existing relationships have attributes then remove them from the existing object.
                    if (existingRelationProps != null && ((int)existingRelationProps["SI_TOTAL"].Value > 0)
                        && RelationHasAttributes(existingRelationProps["1"]))
                    {
                        existingIObj.Properties.Delete(addPropName);
                    }
                }
            }
        }

        /// <summary>
        /// Non-destructive pass: resolves what it can and leaves unresolved fixes for a later call.
        /// </summary>
        internal virtual void updatePropertiesForImport()
        {
            resolveCuids();
            resolveProperties(false);
        }

        /// <summary>
        /// Appends the edge to the destination array, then registers a fix on the new element by
        /// edge form. A string edge is a CUID and gets an optional ID fix. A bag edge with a string
        /// id gets an attributes fix. An int edge is already an ID. Any other type throws after the
        /// element has been appended.
        /// </summary>
        private void copyRelationEdge(Object edge, PropertyBag destBag, PropertyArrayHelper arrayWrapper)
        {
            BusinessObjects.Enterprise.Lib.Properties.Property p = arrayWrapper.Add(edge, 0);

            // conso.xsd "edge".
            if (edge is String)
                addIdToUpdate(destBag, IDHelper.idToName(p.ID), (String)edge, false);
            else if (edge is PropertyBag)
            {
                PropertyBag pb = (PropertyBag)edge;
                BusinessObjects.Enterprise.Lib.Properties.Property id = pb.getItem(InfoObjectPropertyList.id_i);
                // owner.xsd
                if (id.Value is String)
                    addAttributesToUpdate(destBag, IDHelper.idToName(p.ID), id.String);
            }
            else if (!(edge is int))	// should not be an ID
                throw new InvalidCastException();
        }

        /// <summary>
        /// Final, destructive pass: deletes optional properties whose CUIDs stayed unresolved and
        /// returns the required CUIDs that could not be found.
        /// </summary>
        internal virtual Set updateAndRemovePropertiesForImport()
        {
            resolveCuids();
            Set missingCuids = resolveProperties(true);
            return missingCuids;
        }

        /// <summary>
        /// Fills both name maps once per resolver from the relation definitions in the store. For
        /// each definition, the child and parent member property names map to that definition's add
        /// and delete names, defaulting to the member name itself. Dynamic LIST relations are
        /// mapped the same way by their type.
        /// </summary>
        private void getRelationInfoObjects()
        {
            if (relPropAddMap != null)
                return;
            relPropAddMap = new Hashtable();
            relPropDelMap = new Hashtable();

            try
            {
                using (InfoObjects ios = infoStore.Query(QueryHelper.RelationsQuery))
                {
                    foreach (InfoObject io in ios)
                    {
                        using ( io)
                        {
                            using (Properties props = io.Properties)
                            {
                                Property childNameProp = null;
                                Property parentNameProp = null;
                                Property dynamicRelationsProp = null;
                                Property addChildNameProp = null;
                                Property addParentsNameProp = null;
                                Property deleteChildNameProp = null;
                                Property deleteParentNameProp = null;
                                // The attribute variant of each member property is tried first;
                                // the plain variant is read only when that lookup throws a
                                // COMException.
                                try
                                {
                                    childNameProp = props["SI_RELATION_CHILDREN_MEMBERS_ATTRIBUTE_PROPERTY"];
                                }
                                catch (COMException)
                                {
                                    try
                                    {
                                        childNameProp = props["SI_RELATION_CHILDREN_MEMBERS_PROPERTY"];
                                    }
                                    catch (COMException)
                                    {
                                    }
                                }

                                try
                                {
                                    parentNameProp = props["SI_RELATION_PARENTS_ATTRIBUTE_PROPERTY"];
                                }
                                catch (COMException)
                                {
                                    try
                                    {
                                        parentNameProp = props["SI_RELATION_PARENTS_PROPERTY"];
                                    }
                                    catch (COMException)
                                    {
                                    }
                                }

                                try
                                {
                                    dynamicRelationsProp = props["SI_RELATION_DYNAMIC_PROPERTIES"];
                                }
                                catch (COMException)
                                {
                                }

                                try
                                {
                                    addChildNameProp = props["SI_RELATION_ADD_CHILDREN_MEMBERS_PROPERTY"];
                                }
                                catch (COMException)
                                {
                                }

                                try
                                {
                                    addParentsNameProp = props["SI_RELATION_ADD_PARENTS_AS_MEMBER_PROPERTY"];
                                }
                                catch (COMException)
                                {
                                }

                                try
                                {
                                    deleteChildNameProp = props["SI_RELATION_DELETE_CHILDREN_MEMBERS_PROPERTY"];
                                }
                                catch (COMException)
                                {
                                }

                                try
                                {
                                    deleteParentNameProp = props["SI_RELATION_DELETE_PARENTS_PROPERTY"];
                                }
                                catch (COMException)
                                {
                                }

                                // Add and delete names come from the same definition as the member
                                // name; a definition without them maps the name to itself.
                                if (childNameProp != null)
                                {
                                    using (childNameProp)
                                    {
                                        String addName = addChildNameProp != null ? addChildNameProp.Value.ToString() : childNameProp.Value.ToString();
                                        relPropAddMap[childNameProp.Value.ToString()] = addName;

                                        String delName = deleteChildNameProp != null ? deleteChildNameProp.Value.ToString() : childNameProp.Value.ToString();
                                        relPropDelMap[childNameProp.Value.ToString()] = delName;
                                    }
                                }

                                if (parentNameProp != null)
                                {
                                    using (parentNameProp)
                                    {
                                        String addName = addParentsNameProp != null ? addParentsNameProp.Value.ToString() : parentNameProp.Value.ToString();
                                        relPropAddMap[parentNameProp.Value.ToString()] = addName;

                                        String delName = deleteParentNameProp != null ? deleteParentNameProp.Value.ToString() : parentNameProp.Value.ToString();
                                        relPropDelMap[parentNameProp.Value.ToString()] = delName;
                                    }
                                }

                                // Dynamic child name
                                if (dynamicRelationsProp != null)
                                {
                                    using (dynamicRelationsProp)
                                    {
                                        using (Properties dynamicProps = dynamicRelationsProp.Properties)
                                        {
                                            int totalCount = 0;
                                            using (Property totalProp = dynamicProps["SI_TOTAL"])
                                                totalCount = (int)totalProp.Value;
                                            for (int i = 1; i <= totalCount; i++)
                                            {
                                                using (Property edgeProp = dynamicProps[i.ToString()])
                                                {
                                                    using (Properties edgeProps = edgeProp.Properties)
                                                    {
                                                        using (Property contentType = edgeProps["SI_CONTENT_TYPE"])
                                                        {
                                                            // Only LIST entries are mapped; content type and
                                                            // relation type are compared case-insensitively
                                                            // through ToUpper.
                                                            if (contentType.Value.ToString().ToUpper().Equals("LIST"))
                                                            {
                                                                String relationTypeStr = null;
                                                                String relationNameStr = null;

                                                                using (Property relationsProp = edgeProps["SI_RELATION_TYPE"])
                                                                    relationTypeStr = relationsProp.Value.ToString();

                                                                using (Property relationName = edgeProps["SI_PROPERTY_NAME"])
                                                                    relationNameStr = relationName.Value.ToString();
                                                                // A dynamic entry borrows the definition's parent or
                                                                // child add and delete names; types other than
                                                                // PARENTS and CHILDREN are skipped.
                                                                if (relationTypeStr.ToUpper().Equals("PARENTS"))
                                                                {
                                                                    String addName = (addParentsNameProp != null ? addParentsNameProp.Value.ToString() : relationNameStr);
                                                                    relPropAddMap[relationNameStr] = addName;

                                                                    String delName = (deleteParentNameProp != null ? deleteParentNameProp.Value.ToString() : relationNameStr);
                                                                    relPropDelMap[relationNameStr] = delName;
                                                                }
                                                                else if (relationTypeStr.ToUpper().Equals("CHILDREN"))
                                                                {
                                                                    String addName = (addChildNameProp != null ? addChildNameProp.Value.ToString() : relationNameStr);
                                                                    relPropAddMap[relationNameStr] = addName;

                                                                    String delName = (deleteChildNameProp != null ? deleteChildNameProp.Value.ToString() : relationNameStr);
                                                                    relPropDelMap[relationNameStr] = delName;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // These three relationships are hardcoded in reporthelpers code as well for the auto include of
                // group id's on scheduleInfo.
                addHardCodedRelationships();
            }
            catch (COMException ce)
            {
                throw new XSDException.CESDKException(ce);
            }
        }

        /// <summary>
        /// Group membership names whose add and delete properties are set explicitly, independent
        /// of the relation definitions.
        /// </summary>
        private void addHardCodedRelationships()
        {
            relPropAddMap["SI_GROUP_MEMBERS"] = "SI_ADM_ADD_MEMBERS";
            relPropAddMap["SI_USERGROUPS"] = "SI_ADM_ADD_PARENTS";
            relPropAddMap["SI_SUBGROUPS"] = "SI_ADM_ADD_SUBGROUPS";
            relPropDelMap["SI_GROUP_MEMBERS"] = "SI_ADM_DEL_MEMBERS";
            relPropDelMap["SI_USERGROUPS"] = "SI_ADM_DEL_PARENTS";
            relPropDelMap["SI_SUBGROUPS"] = "SI_ADM_DEL_SUBGROUPS";
        }

        /// <summary>
        /// Seeds the ID-to-CUID pairs, then mirrors each pair into cuidToIdMap and marks its CUID
        /// as fixed. Two further CUIDs are marked fixed with no ID mapping. Because seeded CUIDs
        /// have non-null IDs, they are never pending, and findIdFromCuid returns them without a
        /// query.
        /// </summary>
        private void addFixedCuids()
        {
            idToCuidMap[Convert.ToString(4)] = "AXNWWTizCNNBrOt2AVUPfyE";
            idToCuidMap[Convert.ToString(16)] = "AS5D8pcHVf9Fl8UCS3ATpIc";
            idToCuidMap[Convert.ToString(17)] = "AYyTUnArtrRBvNtMLksi_0o";
            idToCuidMap[Convert.ToString(18)] = "AWigQI18AAZJoXfRHLzWJ2c";
            idToCuidMap[Convert.ToString(19)] = "AXhmigik4CBKra9ZYzR2ezE";
            idToCuidMap[Convert.ToString(20)] = "AW7cVzZFpgFGjOVUdCiOpfE";
            idToCuidMap[Convert.ToString(21)] = "AccQcXgPa09ItUYKNpuwo6A";
            idToCuidMap[Convert.ToString(22)] = "Admn54NW6iJOjdI67VDKeZk";
            idToCuidMap[Convert.ToString(23)] = "ASHnC0S_Pw5LhKFbZ.iA_j4";
            idToCuidMap[Convert.ToString(24)] = "Aa.csD5VlndMiTmMDZpIy4Q";
            idToCuidMap[Convert.ToString(25)] = "AfJefXvM1T9Mh1GYkmoOlP8";
            idToCuidMap[Convert.ToString(26)] = "Afa_9tCOgo9Bv3vauA.Dl_g";
            idToCuidMap[Convert.ToString(27)] = "AZTuljjHVn1LnsUsZK6gSos";
            idToCuidMap[Convert.ToString(28)] = "AYZrzZ4fpX5JufNDGCq_rBg";
            idToCuidMap[Convert.ToString(29)] = "AS_0674gIzdIiN4JlfAJPPg";
            idToCuidMap[Convert.ToString(30)] = "AVhN2krRsY1HvJfH.Js9dFk";
            idToCuidMap[Convert.ToString(41)] = "AYehkSvrLe1CsFqhXypUQ1I";
            idToCuidMap[Convert.ToString(42)] = "AQa5hxfvK2FOgg0u6BqZ310";
            idToCuidMap[Convert.ToString(43)] = "AdoctK9h1sBHp3I6uG0Sh7M";
            idToCuidMap[Convert.ToString(44)] = "AdOUe77Fi0pGl_B_jDkxh_c";
            idToCuidMap[Convert.ToString(45)] = "AaIf8uqN5AZAn7jke7q8ffw";
            idToCuidMap[Convert.ToString(46)] = "AYYjM86wh3BFpIxkt4m0XBc";
            idToCuidMap[Convert.ToString(47)] = "ATI2BcB9RGBFuBi5s1TwL7k";
            idToCuidMap[Convert.ToString(48)] = "AVmJiqdOvoRBoU1vQCZydFE";
            idToCuidMap[Convert.ToString(49)] = "AcUD83fMJzRDqb5l9u92aAA";
            idToCuidMap[Convert.ToString(50)] = "AZnGyQGUDAJNmwHzFbR4VGY";
            idToCuidMap[Convert.ToString(10)] = "AeLq4SaDG0dEqgPyY4C1Tp8";
            idToCuidMap[Convert.ToString(11)] = "AcgOFGfhCzJEg.VjnPaidmI";
            idToCuidMap[Convert.ToString(12)] = "AfRWaT5_131NlLLf5bRMLKY";
            idToCuidMap[Convert.ToString(1)] = "AWiHvq39Xe9FtwJZUWJ31h0";
            idToCuidMap[Convert.ToString(2)] = "AS3BN0tYDc5DtiS5dx5ehNg";
            idToCuidMap[Convert.ToString(33)] = "AZ_UWzV9LMlAudQkGlipVWc";
            idToCuidMap[Convert.ToString(95)] = "AXvZXmnw0m5FlCfZzIxMzBI";
            idToCuidMap[Convert.ToString(98)] = "Af70yrP9E5NPjrwxzuyZoaU";
            idToCuidMap[Convert.ToString(99)] = "AWItAeqx.FpBgqTpFH8LqwE";
            fixedCuids.Add("AZVXOgKIBEdOkiXzUuybja4");
            fixedCuids.Add("AWcPjwbDdBxPoXPBOUCsKkk");
            // Keys are decimal ID strings, parsed back to int for the reverse map.
            foreach (String id in idToCuidMap.Keys)
            {
                int i = int.Parse(id);
                String cuid = (String)idToCuidMap[id];
                cuidToIdMap[cuid] = i;
                fixedCuids.Add(cuid);
            }
        }
    }
}
