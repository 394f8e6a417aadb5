/*
 * Holds one or more uint indexes for an entry id as an immutable value, stored as a single number
 * or as a full list. The two constructors normalise input so that a one-element list is kept the
 * same way as a single value, and Count reports at least 1. GetSingleValue and GetValues are read
 * by the Newtonsoft converter to choose between a JSON number and a JSON array, and Set returns a
 * new instance instead of changing this one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Quanotra.Bacchus.Serialization;

namespace Quanotra.Bacchus
{
    [JsonConverter(typeof(EntryIdIndexesTextConverter))]
    public sealed class EntryIdIndexes
    {
        /// <summary>
        /// Always the first index; when values is non-empty it equals values[0].
        /// </summary>
        private readonly uint                           value;
        /// <summary>
        /// Empty whenever only one index is held; otherwise it holds every index, including the
        /// first.
        /// </summary>
        private readonly ImmutableList<uint>            values;


        public EntryIdIndexes(uint value)
        {
            this.value  = value;
            this.values = ImmutableList<uint>.Empty;
        }

        public EntryIdIndexes(IEnumerable<uint> values)
        {
            if (values is null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            var list = values.ToImmutableList();

            switch (list.Count)
            {
                // An empty sequence cannot be represented, because Count never drops below 1.
                case 0:
                    throw new NotSupportedException();

                case 1:
                    this.value  = list[0];
                    this.values = ImmutableList<uint>.Empty;
                    break;

                default:
                    this.value  = list[0];
                    this.values = list;
                    break;
            }
        }


        public int Count
        {
            get
            {
                // An empty list means the single-value form, so the result is 1 rather than 0.
                return values.Count == 0 ? 1 : values.Count;
            }
        }

        
        public uint GetSingleValue()
        {
            if (this.Count != 1)
            {
                throw new InvalidOperationException();
            }

            return value;
        }

        public IReadOnlyList<uint> GetValues()
        {
            if (this.Count != 1)
            {
                return values;
            }

            throw new InvalidOperationException();
        }


        /// <summary>
        /// Index 0 is always resolvable through value, even in the single-value form.
        /// </summary>
        public bool CanResolve(int index)
        {
            return index == 0 || index < values.Count;
        }

        public uint Resolve(int index)
        {
            if (index == 0)
            {
                return value;
            }
            else
            {
                return values[index];
            }
        }


        public EntryIdIndexes Set(int index, uint value)
        {
            if (this.Count == 1)
            {
                if (index == 0)
                {
                    return new EntryIdIndexes(value);
                }
                else
                {
                    // Growing from one value fills the gaps with zero: Set(2, 7) on 5 gives [5, 0,
                    // 7], Count 3.
                    var array = new uint[index + 1];

                    array[0]     =      this.value;
                    array[index] = value;

                    return new EntryIdIndexes(array);
                }
            }
            else
            {
                // The array is at least as long as the current list, so setting a lower index
                // keeps the later entries.
                var array = new uint[Math.Max(this.values.Count, index + 1)];
                
                this.values.CopyTo(array);

                array[index] = value;

                return new EntryIdIndexes(array);
            }
        }
    }
}
