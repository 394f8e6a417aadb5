/*
 * Builds and reads the LPP identification in two layouts, choosing between them by comparing the
 * Brirelio version with V4. Each Create overload does nothing more than pick one of the private V3
 * and V4 classes. Both classes share the ReceiverIdentification base, the BvgLpp root tag and the
 * BvgLpp domain. They differ in where the institution lives. V3 builds a BvgLppConsumerV3 once in
 * its constructor and keeps it in a field. V4 stores the institution as an Institution child
 * element and builds a new BvgLppConsumer from that element on every read.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
        /// <summary>
        /// This class handles some identification data exchanged between the
        /// software and Brirelio when working with LPP inbound data.
        /// </summary>
        public static class BvgLppIdentification
        {
                /// <summary>
                /// Builds an outbound LPP identification, choosing the class by the version carried
                /// in the info: anything below V4 gets the V3 layout, V4 and above the V4 layout.
                /// </summary>
                public static IBvgLppIdentification Create(Credentials credentials, CommonInsuranceInfo info)
                {
                        // The element overload below uses the same V4 boundary, so an info and an
                        // element of the same version get the same layout.
                        if (info.Version < BrirelioVersion.V4)
                        {
                                return new V3(credentials, info);
                        }
                        else
                        {
                                return new V4(credentials, info);
                        }
                }
                
                /// <summary>
                /// Reads the version from the element's XML namespaces, so the element must carry a
                /// recognisable Brirelio namespace for the right layout to be picked.
                /// </summary>
                public static IBvgLppIdentification Create(XElement element)
                {
                        // Delegates so that the V4 boundary is decided in one place for element
                        // input as well.
                        return BvgLppIdentification.Create(element, XmlNamespaces.Version(element));
                }
                
                /// <summary>
                /// The caller supplies the version, as DomainIdentification does with its own
                /// version, so a child element is read in the layout of the document that holds it.
                /// </summary>
                public static IBvgLppIdentification Create(XElement element, BrirelioVersion version)
                {
                        if (version < BrirelioVersion.V4)
                        {
                                return new V3(element, version);
                        }
                        else
                        {
                                return new V4(element, version);
                        }
                }

                
                
                #region Private V3 and V4 classes
                


                private class V3 : ReceiverIdentification, IBvgLppIdentification
                {
                        public V3(Credentials credentials, CommonInsuranceInfo info) :
                                base(info.Version, SdcTag.BvgLpp, credentials)
                        {
                                // The consumer is built against this.Root, which belongs to the
                                // base, so the base constructor must already have run.
                                this.institution = new BvgLppConsumerV3(this.Root, info);
                        }

                        public V3(XElement element, BrirelioVersion version) : base(element, version)
                        {
                                // When parsing, the consumer wraps the very element this
                                // identification wraps, not an Institution child of it.
                                this.institution = new BvgLppConsumerV3(element, version);
                        }
                        /// <summary>
                        /// Returns the object made in the constructor, so every read gives the same
                        /// instance rather than a new wrapper.
                        /// </summary>
                        public IBvgLppConsumer Institution
                        {
                                get
                                {
                                        return this.institution;
                                }
                        }

                        /// <summary>
                        /// Both layouts report BvgLpp, and DomainIdentification's constructor
                        /// switches on this value to place the object in its BvgLpp slot.
                        /// </summary>
                        public override DomainId DomainId
                        {
                                get
                                {
                                        return DomainId.BvgLpp;
                                }
                        }

                        /// <summary>
                        /// The root must carry the BvgLpp tag in both layouts; only the version
                        /// tells them apart.
                        /// </summary>
                        protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                        {
                                get
                                {
                                        yield return SdcTag.BvgLpp;
                                }
                        }

                        private readonly IBvgLppConsumer institution;
                }




                private class V4 : ReceiverIdentification, IBvgLppIdentification
                {
                        public V4(Credentials credentials, CommonInsuranceInfo info) : 
                                base(info.Version, SdcTag.BvgLpp, credentials)
                        {
                                // Goes through the private setter, which stores the consumer as
                                // the Institution child element; nothing is kept in a field.
                                this.Institution = new BvgLppConsumer(SdTag.Institution, info);
                        }

                        /// <summary>
                        /// Nothing is parsed up front; the Institution getter looks up the child
                        /// each time it is read.
                        /// </summary>
                        public V4(XElement element, BrirelioVersion version) : base(element, version)
                        {
                        }


                        public IBvgLppConsumer Institution
                        {
                                get
                                {

                                        // Each read creates a new BvgLppConsumer over the child,
                                        // so two reads give different objects over the same
                                        // element; the result is null when the child is absent.
                                        XElement element = this.Element(SdTag.Institution);
                                        if (element != null)
                                        {
                                                return new BvgLppConsumer(element, this.Version);
                                        }
                                        return null;
                                }
                                private set
                                {
                                        // Only a BvgLppConsumer survives the as cast; any other
                                        // IBvgLppConsumer becomes null before it reaches
                                        // SetElement.
                                        this.SetElement(SdTag.Institution, value as BvgLppConsumer);
                                }
                        }


                        public override DomainId DomainId
                        {
                                get
                                {
                                        return DomainId.BvgLpp;
                                }
                        }

                        protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
                        {
                                get
                                {
                                        yield return SdcTag.BvgLpp;
                                }
                        }
                }
                #endregion
        }

}
