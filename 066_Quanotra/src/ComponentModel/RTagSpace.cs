/*
 * Builds revision-aware lookup tables between the values of TEnum and the tag names declared by
 * RTagAttribute, then answers queries against them through caches. The constructor reads the
 * type-level attributes into namespace names and reads each member's attributes, or a default
 * name, into local names. It then binds each local name to every namespace name whose revision it
 * overlaps, and inverts that value-to-names table into a name-to-tags table. Query overloads
 * without a revision resolve one through LastRevision before touching a cache. The four
 * ConcurrentDictionary caches fill lazily, while the lookup tables are assigned only in the
 * constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.ComponentModel
{
    public class RTagSpace<TEnum> : ITagSpace
        where TEnum : struct
    {
        public RTagSpace()
        {
             this.namespaceNames            = Helpers.CreateNamespaceNames ();

             // Local names are reduced by the namespace names' ExclusiveRange, so the namespace
             // names must already exist.
             var localNamesLookupTable      = Helpers.CreateLocalNamesLookupTable (this.namespaceNames.ExclusiveRange);
             // Binding needs both the local names of every value and all namespace names, so it
             // runs after both are built.
             this.namesLookupTable          = Helpers.CreateNamesLookupTable (localNamesLookupTable, this.namespaceNames);

             // The tags table inverts the bound names table, so it must come last.
             this.tagsLookupTable           = Helpers.CreateTagsLookupTable (this.namesLookupTable);
        }

        public RString Namespace(string namespaceName)
        {
            // Matches the namespace name by its string Value and caches whatever
            // GetNamespaceOrDefault returns for that string, including a default result when
            // nothing matches.
            return this.namespaceCache.GetOrAdd (namespaceName, n => this.GetNamespaceOrDefault (n));
        }

        public RString[] NamespaceNames()
        {
            return this.NamespaceNames ((IRange) null); 
        }

        public RString[] NamespaceNames(int revision)
        {
            return this.NamespaceNames (Range.Create (revision));
        }

        public RString[] NamespaceNames(IRange revision)
        {
            // A null revision is replaced by LastRevision() first, because ConcurrentDictionary
            // rejects null keys and a resolved range keeps the cache key concrete.
            return this.namespacesCache.GetOrAdd (revision ?? this.LastRevision(), r => this.GetNamespacesOrEmpty (r));
        }

        public RTagName[] Names(TEnum value)
        {
            // The null literal binds to the IRange overload rather than the int one, leaving the
            // revision for Names(RTag) to resolve.
            return this.Names (value, null);
        }

        public RTagName[] Names(TEnum value, int revision)
        {
            return this.Names (RTag.Create (value, revision));
        }

        public RTagName[] Names(TEnum value, IRange revision)
        {
            return this.Names (RTag.Create (value, revision));
        }

        public RTagName[] Names(RTag<TEnum> value)
        {
            // EnsureRevision supplies LastRevision(value) when the tag has no revision; RTag
            // hashing reads Revision, so an unresolved tag could not serve as a key.
            return this.namesCache.GetOrAdd (value.EnsureRevision (this), k => this.GetNamesOrEmpty (k));
        }

        public RTag<TEnum>[] Tags(TagName value)
        {
            // Tags(RTagName) passes the name through EnsureRevision before it becomes a cache key.
            return this.Tags (new RTagName (null, value));
        }

        public RTag<TEnum>[] Tags(TagName value, int revision)
        {
            return this.Tags (new RTagName (revision, value));
        }

        public RTag<TEnum>[] Tags(TagName value, IRange revision)
        {
            return this.Tags (new RTagName (revision, value));
        }

        public RTag<TEnum>[] Tags(RTagName value)
        {
            return this.tagsCache.GetOrAdd (value.EnsureRevision<TEnum> (this), k => this.GetTagsOrEmpty (k));
        }

        public IRange LastRevision()
        {
            // The largest revision among all namespace names, or Range.Infinity when the enum type
            // declares none.
            return this.namespaceNames.LastRevisionRange;
        }

        public IRange LastRevision(TEnum value)
        {
            // A value missing from the table gets an empty RTagNames, whose LastRevisionRange is
            // Range.Infinity.
            return this.namesLookupTable.GetValueOrDefault (value, (k) => new RTagNames ()).LastRevisionRange;
        }

        public IRange LastRevision(TagName value)
        {
            // A name bound to no value likewise reports Range.Infinity.
            return this.tagsLookupTable.GetValueOrDefault (value, (k) => new RTags ()).LastRevisionRange;
        }

        private RTagName[] GetNamesOrEmpty(RTag<TEnum> tag)
        {
            // Keeps the value's bindings whose revision overlaps the tag's. The cast to TEnum
            // throws for a tag without a revision, but this method is reached only through
            // Names(RTag) after EnsureRevision.
            return this
                .namesLookupTable.GetValueOrDefault ((TEnum) tag, (k) => new RTagNames ()).Names
                .Where (s => s.Match (tag.Revision))
                .ToArray ();
        }

        private RTag<TEnum>[] GetTagsOrEmpty(RTagName name)
        {
            // Keeps every tag bound to this name whose revision overlaps the name's revision.
            return this
                .tagsLookupTable.GetValueOrDefault (name, (k) => new RTags ()).Tags
                .Where (s => s.Match (name.Revision))
                .ToArray ();
        }

        private RString[] GetNamespacesOrEmpty(IRange revision)
        {
            // Returns a new array, which is empty when no namespace name matches the range.
            return this.namespaceNames.Names
                .Where (s => s.Match (revision))
                .ToArray ();
        }

        private RString GetNamespaceOrDefault(string namespaceName)
        {
            // SingleOrDefault throws InvalidOperationException if two namespace names share this
            // string, even at different revisions, because only Value is compared.
            return this.namespaceNames.Names.Where (s => s.Value == namespaceName).SingleOrDefault ();
        }

        #region Private Helpers

        private static class Helpers
        {
            public static RStrings CreateNamespaceNames()
            {
                // Namespace names come from the attributes on the enum type itself. Reduce
                // flattens all their strings and reports, through rangeQuery, the range later kept
                // as ExclusiveRange.
                var attributes = Reflection.Attributes.Get<RTagAttribute, TEnum> ();
                IRange  rangeQuery;
                var     namespaceNames = attributes
                    .SelectMany (attribute => attribute.EnumerateRStrings ())
                    .ToArray ().Reduce (out rangeQuery);

                return new RStrings (namespaceNames, rangeQuery);
            }

            public static Dictionary<TEnum, RString[]> CreateLocalNamesLookupTable(IRange namespaceExclusiveRange)
            {
                return Helpers.EnumerateLocalNamesLookupTuples (namespaceExclusiveRange)
                    .ToDictionary (s => s.Item1, s => s.Item2);
            }

            public static Dictionary<TEnum, RTagNames> CreateNamesLookupTable(Dictionary<TEnum, RString[]> localNamesLookupTable, RStrings namespaceNames)
            {
                return Helpers.EnumerateNamesLookupTuples (localNamesLookupTable, namespaceNames)
                    .ToDictionary (s => s.Item1, s => s.Item2);
            }

            public static Dictionary<TagName, RTags> CreateTagsLookupTable(Dictionary<TEnum, RTagNames> namesLookupTable)
            {
                // Keyed by each bound name, so enum values that share a name collect in one list.
                var kvDictionary = new Dictionary<TagName, List<RTag<TEnum>>> ();

                foreach (var names in namesLookupTable)
                {
                    foreach (var name in names.Value.Names)
                    {
                        var tagsList = kvDictionary.GetOrAdd (name, s => new List<RTag<TEnum>> ());
                        // Each tag carries the revision of the binding, meaning the overlap with a
                        // namespace, rather than the local name's own revision.
                        tagsList.Add (new RTag<TEnum> (name.Revision, names.Key));
                    }
                }

                return kvDictionary.ToDictionary (kv => kv.Key, kv => new RTags (kv.Value.ToArray ()));
            }

            private static IEnumerable<Tuple<TEnum, RString[]>> EnumerateLocalNamesLookupTuples(IRange namespaceExclusiveRange)
            {
                foreach (var value in EnumEx.GetValues<TEnum> ())
                {
                    yield return Tuple.Create (value, Helpers.EnumerateLocalNames (value, namespaceExclusiveRange).ToArray ());
                }
            }

            private static IEnumerable<RString> EnumerateLocalNames(TEnum value, IRange namespaceExclusiveRange)
            {
                var attributes = Reflection.Attributes.GetEnumAttributes<RTagAttribute, TEnum> (value);

                // A member with RTagAttribute gets its declared strings reduced by the namespace
                // exclusive range. A member without it gets a single default name from
                // RString.DefaultFor.
                if (attributes.Any ())
                {
                    var allEnumNames = attributes.SelectMany (attribute => attribute.EnumerateRStrings ()).ToArray ();
                    var localEnumNames = allEnumNames.Reduce (namespaceExclusiveRange);

                    return localEnumNames;
                }

                return RString.DefaultFor (value).ToEnumerable ();
            }

            private static IEnumerable<Tuple<TEnum, RTagNames>> EnumerateNamesLookupTuples(Dictionary<TEnum, RString[]> localNamesLookupTable, RStrings namespaceNames)
            {
                foreach (var value in EnumEx.GetValues<TEnum> ())
                {
                    // The indexer relies on the local table holding every value from
                    // EnumEx.GetValues, which CreateLocalNamesLookupTable built from the same
                    // sequence.
                    var tagNames = Helpers.BindLocalAndNamespaceNames (localNamesLookupTable[value], namespaceNames).ToArray ();
                    yield return Tuple.Create (value, new RTagNames (tagNames));
                }
            }

            /// <summary>
            /// For each local name, yields one RTagName per namespace name whose revision overlaps
            /// it, covering only that overlap. A local name that overlaps no namespace name, or
            /// whose revision is infinite, also yields a name with an empty namespace over its
            /// revision minus all the overlaps. For example, a finite local name overlapping two
            /// namespace names yields exactly two bound names and no fallback.
            /// </summary>
            private static IEnumerable<RTagName> BindLocalAndNamespaceNames(RString[] localNames, RStrings namespaceNames)
            {
                foreach (var localName in localNames)
                {
                    int matchCount = 0;
                    var exclusionRange = Range.Empty;

                    foreach (var namespaceName in namespaceNames.Names)
                    {
                        var intersection = localName.Revision.Intersect (namespaceName.Revision);

                        if (Range.IsEmpty (intersection))
                        {
                            continue;
                        }

                        matchCount++;

                        yield return new RTagName (intersection, localName, namespaceName);

                        // Accumulates the overlaps so the fallback name below excludes ranges
                        // already bound to a namespace. With no match, the exclusion stays
                        // Range.Empty.
                        exclusionRange = exclusionRange.Add (intersection);
                    }

                    if (matchCount == 0 || Range.IsInfinite (localName.Revision))
                    {
                        yield return new RTagName (localName.Revision.Subtract (exclusionRange), localName, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the namespace names together with the exclusive range reported by Reduce.
        /// </summary>
        private class RStrings
        {
            public RStrings()
                : this (new RString[0], Range.Empty)
            {
            }

            public RStrings(RString[] names, IRange exclusiveRange)
            {
                this.Names          = names;
                this.ExclusiveRange = exclusiveRange;
                // The largest revision by Max, or Range.Infinity when the array is empty;
                // RTagNames and RTags compute it the same way.
                this.LastRevisionRange
                                    = names.Length == 0
                                    ? Range.Infinity
                                    : names.Select (n => n.Revision).Max ();
            }

            public readonly RString[]   Names;
            public readonly IRange      LastRevisionRange;
            public readonly IRange      ExclusiveRange;
        }

        private class RTagNames
        {
            public RTagNames()
                : this (new RTagName[0])
            {
            }

            public RTagNames(RTagName[] names)
            {
                this.Names          = names;
                this.LastRevisionRange
                                    = names.Length == 0
                                    ? Range.Infinity
                                    : names.Select (n => n.Revision).Max ();
            }

            public readonly RTagName[]  Names;
            public readonly IRange      LastRevisionRange;
        }

        private class RTags
        {
            public RTags()
                : this (new RTag<TEnum>[0])
            {
            }

            public RTags(RTag<TEnum>[] tags)
            {
                this.Tags           = tags;
                this.LastRevisionRange
                                    = tags.Length == 0
                                    ? Range.Infinity
                                    : tags.Select (n => n.Revision).Max();
            }

            public readonly RTag<TEnum>[]   Tags;
            public readonly IRange          LastRevisionRange;
        }

        #endregion

        private readonly RStrings namespaceNames;
        private readonly Dictionary<TEnum, RTagNames> namesLookupTable;
        private readonly Dictionary<TagName, RTags> tagsLookupTable;
        /// <summary>
        /// Cache keys are resolved inputs. GetOrAdd can run its factory more than once for a key
        /// under concurrent calls, and the factories only read the tables above.
        /// </summary>
        private readonly ConcurrentDictionary<string, RString> namespaceCache = new ConcurrentDictionary<string, RString> ();
        private readonly ConcurrentDictionary<IRange, RString[]> namespacesCache = new ConcurrentDictionary<IRange, RString[]> ();
        private readonly ConcurrentDictionary<RTag<TEnum>, RTagName[]> namesCache = new ConcurrentDictionary<RTag<TEnum>, RTagName[]> ();
        private readonly ConcurrentDictionary<RTagName, RTag<TEnum>[]> tagsCache = new ConcurrentDictionary<RTagName, RTag<TEnum>[]> ();
    }
}
