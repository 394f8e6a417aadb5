/*
 * Models the receivers a salary declaration goes to and turns them into flat sequences of key and
 * value string pairs and back. Each class's GetData yields its base class's pairs first and then
 * its own. Each deserializing constructor runs after its base constructor and reads from one
 * shared enumerator in that same order; a V4 insurance, for example, is type, id, kind, has-name
 * flag and, when the flag is set, name. Deserialize picks the concrete class from the leading type
 * pair, while FromModel and FromReceiverState build receivers from model objects. Equality and
 * hashing combine the type with each subclass's own fields.
 */
using Quanotra.Brirelio.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Brirelio.Engine.Data
{
    public abstract class EndReceiver
    {
        /// <summary>
        /// Keys written with each serialized pair and passed to each parse call, so changing one
        /// changes both what is written and what is read back.
        /// </summary>
        protected static class Strings
        {
            public const string EndReceiverType = "End receiver type";
            public const string EndReceiverHasCanton = "End receiver has canton";
            public const string EndReceiverCanton = "End receiver canton";
            public const string EndReceiverKind = "End receiver kind";
            public const string EndReceiverHasName = "End receiver has name";
            public const string EndReceiverName = "End receiver name";
            public const string EndReceiverId = "End receiver id";
            public const string EndReceiverNb = "End receiver nb";
        }

        /// <summary>
        /// Entry point for a complete pair sequence: it creates one enumerator and hands it to the
        /// overload that dispatches on the type pair.
        /// </summary>
        public static EndReceiver Deserialize(BrirelioVersion version, IEnumerable<Tuple<string, string>> data)
        {
            var enumerator = data.GetEnumerator();
            // Positions the enumerator on the first pair, as every Parse* call expects.
            enumerator.MoveNext();
            return Deserialize(version, enumerator);
        }

        /// <summary>
        /// Reads the type pair and passes the same enumerator to the matching constructor, which
        /// goes on reading from there; this lets several receivers be read one after another from
        /// one enumerator, as the collection does. A type value with no case here throws
        /// NotImplementedException.
        /// </summary>
        public static EndReceiver Deserialize(BrirelioVersion version, IEnumerator<Tuple<string, string>> data)
        {
            var type = TupleSerialization.ParseEnum<EndReceiverType>(data, Strings.EndReceiverType);
            switch (type)
            {
                case EndReceiverType.Tax:
                    return new EndReceiverTax(version, data);
                case EndReceiverType.Insurance:
                    return new EndReceiverInsurance(version, data);
                case EndReceiverType.Statistic:
                    return new EndReceiverStatistic(version, data);
                case EndReceiverType.TaxAtSource:
                    return new EndReceiverTaxAtSource(version, data);
                case EndReceiverType.GroupedTaxAtSource:
                    return new EndReceiverTaxAtSourceCollection(version, data);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// The parameterless constructor serves receivers built from values; the second reads
        /// nothing itself and gives derived deserializing constructors a base to chain to, the type
        /// pair having already been read by Deserialize.
        /// </summary>
        protected EndReceiver() { }
        protected EndReceiver(BrirelioVersion version, IEnumerator<Tuple<string, string>> data) { }

        /// <summary>
        /// Start of every serialized record: the type pair comes first because Deserialize reads it
        /// before choosing a class, and overrides concatenate their own pairs after it.
        /// </summary>
        public virtual IEnumerable<Tuple<string, string>> GetData(BrirelioVersion version)
        {
            yield return TupleSerialization.CreateTupleForEnum(Strings.EndReceiverType, this.Type);
        }

        public abstract EndReceiverType Type { get; }

        public abstract string InstanceName { get; }

        /// <summary>
        /// Compares types only; the subclasses shown call this and add their own fields, so a Tax
        /// and an Insurance never compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as EndReceiver;
            return other != null && this.Type.Equals(other.Type);
        }

        public override int GetHashCode()
        {
            return this.Type.GetHashCode();
        }

        /// <summary>
        /// Joins the atoms with a comma and space; a Tax receiver with a canton gives "Tax, "
        /// followed by the canton's name.
        /// </summary>
        public override string ToString()
        {
            return string.Join(", ", this.ToStringAtoms);
        }

        /// <summary>
        /// Overrides yield the base atoms first and then append their own, so the type always leads
        /// the text.
        /// </summary>
        protected virtual IEnumerable<string> ToStringAtoms
        {
            get
            {
                yield return this.Type.ToString();
            }
        }

        /// <summary>
        /// Tests the runtime type of the model receiver in order and the first match wins; a
        /// receiver of none of the listed types throws NotImplementedException. TaxAtSource is
        /// fully qualified because this namespace declares its own TaxAtSource class.
        /// </summary>
        public static EndReceiver FromModel(Receiver source)
        {
            if (source is Quanotra.Brirelio.Model.Insurance)
            {
                var i = source as Quanotra.Brirelio.Model.Insurance;
                return new EndReceiverInsurance(i.InstanceName, i.InstitutionId, i.ToEndReceiverInsuranceKind());
            }
            else if (source is Quanotra.Brirelio.Model.TaxAtSource)
            {
                var tas = source as Quanotra.Brirelio.Model.TaxAtSource;
                return new EndReceiverTaxAtSource(tas.CantonId, tas.InstitutionId);
            }
            else if (source is Tax)
            {
                var tax = source as Tax;
                return new EndReceiverTax (tax.CantonId);
            }
            else if (source is Statistic)
                return new EndReceiverStatistic();

            throw new NotImplementedException();
        }

        /// <summary>
        /// Resolves the state's reference for this upload request, builds the model receiver from
        /// it together with the institutions of the declaration's company, and converts it with
        /// FromModel, so a type FromModel does not handle throws there as well.
        /// </summary>
        public static EndReceiver FromReceiverState(IReceiverState source, Quanotra.Brirelio.Model.UploadRequest uploadRequest)
        {
            var reference = source.GetReference (uploadRequest);
            var receiver = Receiver.Create(reference, uploadRequest.SalaryDeclaration.Company.Institutions, source);

            return EndReceiver.FromModel(receiver);
        }
    }


    /// <summary>
    /// Groups receivers of one type into a single receiver whose record is the type pair from the
    /// base, a count pair, and then each member's full record in order, each member beginning with
    /// its own type pair.
    /// </summary>
    public class EndReceiverCollection<T> : EndReceiver, IEnumerable<T> where T : EndReceiver
    {
        public EndReceiverCollection(BrirelioVersion version, IEnumerator<Tuple<string, string>> data) : base(version, data)
        {
            // ToList reads all members now, while the shared enumerator is positioned on them; a
            // lazy iterator would read the pairs only when the collection is first enumerated,
            // after the caller has moved on to other pairs.
            this.receivers = DeserializeCollection(version, data).ToList();
        }

        public override IEnumerable<Tuple<string, string>> GetData(BrirelioVersion version)
        {
            return base.GetData(version).Concat(this.GetSerializationDataHelper(version));
        }
        
        /// <summary>
        /// Reads the count first and then that many receivers through the dispatching Deserialize,
        /// each consuming its own pairs from the same enumerator; a count of zero reads nothing
        /// further.
        /// </summary>
        private static IEnumerable<T> DeserializeCollection(BrirelioVersion version, IEnumerator<Tuple<string, string>> data)
        {
            var count = TupleSerialization.ParseInt(data, Strings.EndReceiverNb);

            for (var i = 0; i < count; ++i)
            {
                yield return EndReceiver.Deserialize(version, data) as T;
            }
        }

        /// <summary>
        /// The count is written before the members so that reading knows how many records follow;
        /// two members give the nb pair with value 2, then the first member's pairs, then the
        /// second's.
        /// </summary>
        private IEnumerable<Tuple<string, string>> GetSerializationDataHelper(BrirelioVersion version)
        {
            yield return TupleSerialization.CreateTupleForInt(Strings.EndReceiverNb, this.receivers.Count());
            foreach (var child in this.receivers.SelectMany(child => child.GetData(version)))
                yield return child;
        }

        /// <summary>
        /// Keeps the sequence as given and rejects it when it is empty or holds more than one
        /// distinct Type; GroupBy followed by Skip(1).Any() is true as soon as a second type group
        /// exists.
        /// </summary>
        public EndReceiverCollection(IEnumerable<T> receivers)
        {
            this.receivers = receivers;

            if (!this.receivers.Any())
                throw new ArgumentException("receivers collection should not be empty", "receivers");

            if (this.receivers.GroupBy(r => r.Type).Skip(1).Any())
                throw new ArgumentException("receivers should belong to the same domain", "receivers");
        }

        /// <summary>
        /// The first member stands for the whole collection, which the same-type check in the value
        /// constructor makes representative.
        /// </summary>
        public override EndReceiverType Type
        {
            get
            {
                var first = this.receivers.First();
                return first.Type;
            }
        }

        public override string InstanceName
        {
            get
            {
                // Member names joined by comma and space, so members named A and B give "A, B".
                return string.Join(", ", this.Select(x => x.InstanceName));
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.receivers.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public override int GetHashCode()
        {
            // XOR ignores member order, which still agrees with Equals: sequences equal under
            // SequenceEqual hold equal members and so produce the same hash.
            return this.Aggregate(0, (h, r) => h ^ r.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            var other = obj as EndReceiverCollection<T>;
            return other != null && this.SequenceEqual(other);
        }

        private readonly IEnumerable<T> receivers;
    }

    /// <summary>
    /// Adds an institution id to a receiver; the value constructor replaces a null id with an empty
    /// string.
    /// </summary>
    public abstract class EndReceiverInstitution : EndReceiver
    {
        public EndReceiverInstitution(BrirelioVersion version, IEnumerator<Tuple<string, string>> data)
            : base(version, data)
        {
            // Institution ids are stored only from V4 on; older data has no id tuple, so the
            // id is empty, as for a receiver built without one.
            if (version >= BrirelioVersion.V4)
            {
                this.institutionId = TupleSerialization.ParseString(data, Strings.EndReceiverId);
            }
            else
            {
                this.institutionId = string.Empty;
            }
        }

        public override IEnumerable<Tuple<string, string>> GetData(BrirelioVersion version)
        {
            return base.GetData(version).Concat(this.GetSerializationDataHelper(version));
        }

        private IEnumerable<Tuple<string, string>> GetSerializationDataHelper(BrirelioVersion version)
        {
            // Only V4 and later write the id pair, matching the deserializing constructor, so data
            // written for an older version reads back with an empty id.
            if (version >= BrirelioVersion.V4)
            {
                yield return TupleSerialization.CreateTupleForString(Strings.EndReceiverId, this.InstitutionId);
            }
        }

        public EndReceiverInstitution(string institutionId)
        {
            this.institutionId = institutionId ?? string.Empty;
        }

        public string InstitutionId
        {
            get { return this.institutionId; }
        }


        /// <summary>
        /// The institution id serves as the display name unless a subclass overrides it, as
        /// Insurance does.
        /// </summary>
        public override string InstanceName
        {
            get
            {
                return this.InstitutionId;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as EndReceiverInstitution;
            // Adds the id to the base type comparison using string equality, so ids differing only
            // in letter case are different receivers.
            return base.Equals(obj) && other != null && this.InstitutionId == other.InstitutionId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.InstitutionId.GetHashCode();
        }

        protected override IEnumerable<string> ToStringAtoms
        {
            get
            {
                foreach (var atom in base.ToStringAtoms)
                    yield return atom;

                // An empty id adds no atom, so the text then shows only the type.
                if (!string.IsNullOrEmpty (this.InstitutionId))
                    yield return this.InstitutionId;
            }
        }

        private readonly string institutionId;
    }

    /// <summary>
    /// Insurance receiver adding a kind and an optional instance name; the name is stored behind a
    /// has-name flag so that a null name reads back as null.
    /// </summary>
    public sealed class EndReceiverInsurance : EndReceiverInstitution
    {
        public EndReceiverInsurance(BrirelioVersion version, IEnumerator<Tuple<string, string>> data)
            : base(version, data)
        {
            this.insuranceKind = TupleSerialization.ParseEnum<EndReceiverInsuranceKind>(data, Strings.EndReceiverKind);
            // The flag decides whether a name pair follows; when it is false the name stays null.
            var hasName = TupleSerialization.ParseBool(data, Strings.EndReceiverHasName);
            if (hasName)
            {
                this.instanceName = TupleSerialization.ParseString(data, Strings.EndReceiverName);
            }

        }

        public override IEnumerable<Tuple<string, string>> GetData(BrirelioVersion version)
        {
            return base.GetData(version).Concat(this.GetSerializationDataHelper(version));
        }

        private IEnumerable<Tuple<string, string>> GetSerializationDataHelper(BrirelioVersion version)
        {
            yield return TupleSerialization.CreateTupleForEnum(Strings.EndReceiverKind, this.Kind);
            var name = this.InstanceName;
            // The flag tests only for null, so an empty name is still written together with its
            // pair.
            var hasName = name != null;
            yield return TupleSerialization.CreateTupleForBool(Strings.EndReceiverHasName, hasName);
            if (hasName)
                yield return TupleSerialization.CreateTupleForString(Strings.EndReceiverName, name);
        }

        public EndReceiverInsurance(string instanceName, string institutionId, EndReceiverInsuranceKind insuranceKind)
            : base(institutionId)
        {
            this.instanceName = instanceName;
            this.insuranceKind = insuranceKind;
        }

        public override EndReceiverType Type
        {
            get { return EndReceiverType.Insurance; }
        }

        public override string InstanceName
        {
            get { return instanceName; }
        }

        public EndReceiverInsuranceKind Kind
        {
            get { return this.insuranceKind; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as EndReceiverInsurance;
            // Calls the institution comparison, which covers the type and id, then adds kind and
            // name.
            return base.Equals(obj) && other != null && this.Kind == other.Kind && this.InstanceName == other.InstanceName;
        }

        public override int GetHashCode()
        {
            var hc = base.GetHashCode() ^ this.Kind.GetHashCode();
            // Null and empty names add nothing to the hash, so they share a hash even though
            // Equals tells them apart; equal receivers still hash alike.
            if (!string.IsNullOrEmpty(this.InstanceName))
            {
                hc ^= this.InstanceName.GetHashCode();
            }
            return hc;
        }

        /// <summary>
        /// Atoms come in the order type, id if set, name if set, then kind.
        /// </summary>
        protected override IEnumerable<string> ToStringAtoms
        {
            get
            {
                foreach (var atom in base.ToStringAtoms)
                    yield return atom;
                if (!string.IsNullOrEmpty(this.instanceName))
                    yield return this.instanceName;
                yield return this.insuranceKind.ToString();
            }
        }

        private readonly string instanceName;
        private readonly EndReceiverInsuranceKind insuranceKind;
    }

    /// <summary>
    /// Carries nothing beyond its type, so its record is the type pair alone and its name is empty.
    /// </summary>
    public sealed class EndReceiverStatistic : EndReceiver
    {
        public EndReceiverStatistic(BrirelioVersion version, IEnumerator<Tuple<string, string>> data)
            : base(version, data)
        {
        }

        public EndReceiverStatistic()
        {
        }

        public override EndReceiverType Type
        {
            get { return EndReceiverType.Statistic; }
        }

        public override string InstanceName
        {
            get { return string.Empty; }
        }
    }

    /// <summary>
    /// Tax receiver with an optional canton, written as a has-canton flag followed by the canton
    /// only when set; without a canton it reads back with a null canton.
    /// </summary>
    public sealed class EndReceiverTax : EndReceiver
    {
        public EndReceiverTax(BrirelioVersion version, IEnumerator<Tuple<string, string>> data)
            : base(version, data)
        {
            var hasCanton = TupleSerialization.ParseBool(data, Strings.EndReceiverHasCanton);
            if (hasCanton)
            {
                this.canton = TupleSerialization.ParseEnum<Canton>(data, Strings.EndReceiverCanton);
            }
        }

        public override IEnumerable<Tuple<string, string>> GetData(BrirelioVersion version)
        {
            return base.GetData(version).Concat(this.GetSerializationDataHelper(version));
        }

        private IEnumerable<Tuple<string, string>> GetSerializationDataHelper(BrirelioVersion version)
        {
            var hasCanton = this.Canton.HasValue;
            yield return TupleSerialization.CreateTupleForBool(Strings.EndReceiverHasCanton, hasCanton);
            if (hasCanton)
            {
                var canton = this.Canton.Value;
                yield return TupleSerialization.CreateTupleForEnum(Strings.EndReceiverCanton, canton);
            }
        }

        public EndReceiverTax(Canton? canton)
        {
            this.canton = canton;
        }

        public Canton? Canton
        {
            get { return this.canton; }
        }

        public override EndReceiverType Type
        {
            get { return EndReceiverType.Tax; }
        }

        public override string InstanceName
        {
            // Uses the canton's enum name, or an empty string when there is no canton.
            get { return this.Canton.HasValue ? this.Canton.Value.ToString() : string.Empty; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as EndReceiverTax;
            return base.Equals(obj) && other != null && this.Canton == other.Canton;
        }

        public override int GetHashCode()
        {
            var hc = base.GetHashCode();
            // A receiver without a canton hashes like its type alone.
            if (this.canton.HasValue)
            {
                hc ^= this.canton.Value.GetHashCode();
            }
            return hc;
        }

        protected override IEnumerable<string> ToStringAtoms
        {
            get
            {
                foreach (var atom in base.ToStringAtoms)
                    yield return atom;
                if (this.canton.HasValue)
                    yield return this.canton.Value.ToString();
            }
        }

        private readonly Canton? canton;
    }
}
