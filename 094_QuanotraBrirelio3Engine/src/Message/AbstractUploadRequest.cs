/*
 * Wraps the XML document of an upload request's SOAP message and reads or edits it in place
 * through Data. Scalar fields such as the request id, language code, monitoring id, transmission
 * date and test-case flag live under the request context element. Each setter reuses an existing
 * child element or, if there is none, creates one and passes it to AddAfter together with a list
 * of sibling tags. The getters build data objects from the job's addressees (distributors), the
 * company, its insurances and its staff. Split produces one new message per distributor whose
 * ProcessByDistributor flag is true. Each part starts as a copy of Data and is pruned down to that
 * distributor's insurances, salaries, persons and totals, and then its salary counters are
 * recounted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.ToolBox;


namespace Quanotra.Brirelio3.Engine.Message
{
    /// <summary>
    /// The <c>AbstractUploadRequest</c> holds an SOAP message that contains an upload request as defined in the
    /// Brirelio 3.0 specification <c>Honorierung der Beziehung zwischen Meldepflichtigem und Verteiler</c>.
    /// </summary>
    public abstract class AbstractUploadRequest : AbstractRootedMessage
    {
        /// <summary>
        /// Initializes a new <c>AbstractUploadRequest</c>. 
        /// </summary>
        /// <param name="data">
        /// The <c>data</c> must be a XML document of the SOAP message.  
        /// </param>
        public AbstractUploadRequest(XDocument data) : base(data) { }
 
        /// <summary>
        /// Returns a copy transaction report. The copy still conforms Brirelio 3 specifications.
        /// </summary>
        /// <returns>
        /// Returns a copy transaction report.
        /// </returns>
        public XElement GetXmlRequestContextCopy()
        {
            // Null when the root has no request context element; the ToString call below then
            // throws NullReferenceException.
            XElement xmlRequestContext = GetXmlRequestContext();
            // Serializing and re-parsing gives an element that has no parent, so editing the
            // result never changes Data.
            return XElement.Parse(xmlRequestContext.ToString());
        }

        /// <summary>
        /// Sets the uniqe monitoring id.
        /// </summary>
        /// <param name="monitoringId">
        /// The uniqe monitoring id that has to be assigned. 
        /// </param>
        public void SetMonitoringId(string monitoringId)
        {
            // Edits the live request context, so the change is visible to every later getter and
            // to Split.
            XElement xmlRequestContext = GetXmlRequestContext();
            XElement xmlMonitoringId = xmlRequestContext.Element(XmlTags.SDC.MonitoringId);

            // The element is created only when it is missing, so repeated calls overwrite one
            // element rather than adding duplicates.
            if (xmlMonitoringId == null)
            {
                xmlMonitoringId = new XElement(XmlTags.SDC.MonitoringId);
                // The list holds every other request-context tag this class writes (UserAgent
                // through TestCase), in the same order the other setters use.
                xmlRequestContext.AddAfter(
                    xmlMonitoringId,
                    XmlTags.SDC.UserAgent,
                    XmlTags.SDC.CompanyName,
                    XmlTags.SDC.TransmissionDate,
                    XmlTags.SDC.RequestId,
                    XmlTags.SDC.LanguageCode,
                    XmlTags.SDC.TestCase);
            }

            // The Value setter replaces the element's content with the text; a null argument makes
            // it throw ArgumentNullException.
            xmlMonitoringId.Value = monitoringId;
        }

        /// <summary>
        /// Sets the language id.
        /// </summary>
        /// <param name="languageCode">
        /// The languange that has to be assigned. 
        /// </param>
        /// <remarks>
        /// The languange must fulfill the proviso of part three of ISO 639. 
        /// </remarks>
        public void SetLanguageCode(string languageCode)
        {
            XElement xmlRequestContext = GetXmlRequestContext();
            XElement xmlLanguageCode = xmlRequestContext.Element(XmlTags.SDC.LanguageCode);

            // Same reuse-or-create pattern as SetMonitoringId, so only one language code element
            // ever exists.
            if (xmlLanguageCode == null)
            {
                xmlLanguageCode = new XElement(XmlTags.SDC.LanguageCode);
                // The sibling list stops at RequestId. Unlike the monitoring id list, TestCase and
                // MonitoringId are not in it.
                xmlRequestContext.AddAfter(
                    xmlLanguageCode,
                    XmlTags.SDC.UserAgent,
                    XmlTags.SDC.CompanyName,
                    XmlTags.SDC.TransmissionDate,
                    XmlTags.SDC.RequestId);
            }

            xmlLanguageCode.Value = languageCode;
        }

        /// <summary>
        /// Gets the unique request Id.
        /// </summary>
        /// <returns>
        /// Returns the unique request Id.
        /// </returns>
        public string GetRequestId()
        {
            XElement xmlRequestContext = GetXmlRequestContext();
            // Extraction and parsing are left to MessageDataExtractor, which is given the live
            // request context element.
            return MessageDataExtractor.GetRequestId(xmlRequestContext);
        }

        /// <summary>
        /// Sets the unique request Id.
        /// </summary>
        /// <param name="requestId">
        /// The request id must be a valid GUID. 
        /// </param>
        public void SetRequestId(string requestId)
        {
            XElement xmlRequestContext = GetXmlRequestContext();
            XElement xmlRequestId = xmlRequestContext.Element(XmlTags.SDC.RequestId);

            // The string is stored as given. The caller is responsible for supplying it in GUID
            // form.
            if (xmlRequestId == null)
            {
                xmlRequestId = new XElement(XmlTags.SDC.RequestId);
                // The sibling list here is UserAgent, CompanyName and TransmissionDate, the tags
                // that come before RequestId in the longer lists.
                xmlRequestContext.AddAfter(
                    xmlRequestId,
                    XmlTags.SDC.UserAgent,
                    XmlTags.SDC.CompanyName,
                    XmlTags.SDC.TransmissionDate);
            }

            xmlRequestId.Value = requestId;
        }

        /// <summary>
        /// Gets the transmission date.
        /// </summary>
        /// <returns>
        /// Returns the transmission date.
        /// </returns>
        public DateTime GetTransmissionDate()
        {
            XElement xmlRequestContext = GetXmlRequestContext();
            // Parsing of the element text into a DateTime is done by MessageDataExtractor.
            return MessageDataExtractor.GetTransmissionDate(xmlRequestContext);
        }

        /// <summary>
        /// Sets the transmission date.
        /// </summary>
        /// <param name="transmissionDate">
        /// The transmission date must be in the past (of the system on which this assembly is runnig). 
        /// </param>
        public void SetTransmissionDate(DateTime transmissionDate)
        {
            XElement xmlRequestContext = GetXmlRequestContext();

            XElement xmlTransmissionDate = xmlRequestContext.Element(XmlTags.SDC.TransmissionDate);

            // Any existing element is removed first, so the request context never holds two
            // transmission dates.
            if (xmlTransmissionDate != null) xmlTransmissionDate.Remove();

            // A DateTime passed as content to the XElement constructor is written in the XML
            // date-time format, which the plain Value setter would not do for a DateTime.
            xmlRequestContext.AddAfter(
                new XElement(XmlTags.SDC.TransmissionDate, transmissionDate),
                XmlTags.SDC.UserAgent,
                XmlTags.SDC.CompanyName);
        }



        /// <summary>
        /// Checks whether the request is a testcase.
        /// </summary>
        /// <returns>
        /// Returns <c>true</c> if the request is a testcase, otherwise <c>false</c>. 
        /// </returns>
        public bool IsTestCase()
        {
            XElement xmlRequestContext = GetXmlRequestContext();
            XElement xmlTestCase = xmlRequestContext.Element(XmlTags.SDC.TestCase);

            // Only the element's presence counts; its content is never read, so an empty TestCase
            // element means true.
            return xmlTestCase != null;
        }

        /// <summary>
        /// Sets the testcase attribute.
        /// </summary>
        /// <param name="isTestCase">
        /// Indicates whether the request has to be interpretated as a testcase.
        /// </param>
        public void SetTestCase(bool isTestCase)
        {
            XElement xmlRequestContext = GetXmlRequestContext();
            XElement xmlTestCase = xmlRequestContext.Element(XmlTags.SDC.TestCase);

            // Marking the request as a test case adds an empty TestCase element only if none
            // exists, so calling this with true twice still leaves one element.
            if (isTestCase)
            {
                if (xmlTestCase == null)
                {
                    xmlRequestContext.AddAfter(
                        new XElement(XmlTags.SDC.TestCase),
                        XmlTags.SDC.UserAgent,
                        XmlTags.SDC.CompanyName,
                        XmlTags.SDC.TransmissionDate,
                        XmlTags.SDC.RequestId,
                        XmlTags.SDC.LanguageCode);
                }
            }
            else
            {
                // Clearing the flag removes the element; if there is none, nothing happens.
                if (xmlTestCase != null) xmlTestCase.Remove();
            }
        }

        /// <summary>
        /// Checks whether the sender of the request wants to receive a completion message or not.
        /// </summary>
        /// <returns>
        /// Returns <c>true</c> if the sender doesn't wants a completion message, otherwise it returns <c>false</c>. 
        /// </returns>
        public bool IsCompletionUnwanted()
        {
            // Collects CompletionUnwanted children of all distributors. The result is true if at
            // least one distributor has one, so in a mixed message one marked distributor is
            // enough.
            return GetXmlDistributors(Data).Elements(XmlTags.SDC.CompletionUnwanted).Any();
        }

        /// <summary>
        /// Requests a completion message if the parameter is <c>false</c> (otherwise the sender will get no completion message). 
        /// </summary>
        /// <param name="completionUnwanted">
        /// Determines whether the sender wants to receive a completion message or not.
        /// </param>
        public void SetCompletionUnwanted(bool completionUnwanted)
        {
            // The flag is written on every distributor of Data, not on one only, so after this
            // call IsCompletionUnwanted reports the value that was set.
            foreach (XElement xmlDistributor in GetXmlDistributors(Data))
            {
                XElement xmlCompletionUnwanted = xmlDistributor.Element(XmlTags.SDC.CompletionUnwanted);

                if (completionUnwanted)
                {
                    // A new marker is inserted relative to ProcessByDistributor. An existing
                    // marker is left as it is, so no distributor gets two.
                    if (xmlCompletionUnwanted == null)
                        xmlDistributor.AddAfter(new XElement(XmlTags.SDC.CompletionUnwanted), XmlTags.SDC.ProcessByDistributor);
                }
                else
                {
                    // Clearing the flag removes the marker from each distributor that has one.
                    if (xmlCompletionUnwanted != null) xmlCompletionUnwanted.Remove();
                }
            }
        }

        /// <summary>
        /// Gets the substitution information.
        /// </summary>
        /// <returns>
        /// Returns the substituion information, or <c>null</c>.
        /// </returns>
        public Substitution GetSubstitution()
        {
            // Substitution sits directly under the root, not in the request context.
            XElement xmlSubstitution = GetXmlRoot().Element(XmlTags.SDC.Substitution);
            Substitution substitution = null;

            // When the element is absent the method returns null rather than an empty
            // Substitution.
            if (xmlSubstitution != null)
            {
                // Both predecessor ids are read with GetChildValue from the substitution element's
                // children.
                string requestId = xmlSubstitution.GetChildValue(XmlTags.SDC.PredecessorRequestID);
                string responseId = xmlSubstitution.GetChildValue(XmlTags.SDC.PredecessorResponseIDWithAcceptedState);

                substitution = new Substitution(requestId, responseId);
            }

            return substitution;
        }

        /// <summary>
        /// Sets the substitution information.
        /// </summary>
        /// <param name="substitution">
        /// The substitution or <c>null</c> to delete existing substitution inforamtion.
        /// </param>
        /// <remarks>
        /// Substitution tells recipient that one or more earlier salary declarations are obsolete and can be deleted. 
        /// </remarks>
        public void SetSubstitution(Substitution substitution)
        {
            XElement xmlRoot = GetXmlRoot();
            XElement xmlSubstitution = xmlRoot.Element(XmlTags.SDC.Substitution);

            // Any old substitution is always removed first, so passing null simply deletes it and
            // passing a value replaces it.
            if (xmlSubstitution != null) xmlSubstitution.Remove();

            if (substitution != null)
            {
                // The new element carries both predecessor ids, and ResponseContext and Job are
                // passed to AddAfter as sibling tags.
                xmlRoot.AddAfter(
                    new XElement(XmlTags.SDC.Substitution,
                    new XElement(XmlTags.SDC.PredecessorRequestID, substitution.RequestId),
                    new XElement(XmlTags.SDC.PredecessorResponseIDWithAcceptedState, substitution.ResponseId)),
                    XmlTags.SDC.ResponseContext,
                    XmlTags.SDC.Job);
            }
        }

        /// <summary>
        /// Gets information about the recipients of the request  
        /// </summary>
        /// <returns>
        /// Returns information about the recipients of the request.
        /// </returns>
        public IEnumerable<EndReceiver> GetEndReceivers()
        {
            // This is an iterator, so nothing is read until the caller enumerates it, and each
            // enumeration reads the current state of Data.
            var xmlInsurances = GetXmlInsurances(Data);

            foreach (XElement xmlInsurance in xmlInsurances)
            {
                XName tag = xmlInsurance.Name;

                // The insurance tag decides the receiver kind and which helper builds it. Tags not
                // listed here yield nothing.
                if (tag == XmlTags.SD.AhvAvs)
                {
                    // AHV/AVS and FAK/CAF receivers are built without a name, only with the
                    // institution id.
                    yield return GetEndReceiverInsuranceWithoutName(xmlInsurance, EndReceiverInsuranceKind.AHVAVS);
                }
                else if (tag == XmlTags.SD.BvgLpp)
                {
                    yield return GetEndReceiverInsurance(xmlInsurance, EndReceiverInsuranceKind.BVGLPP);
                }
                else if (tag == XmlTags.SD.FakCaf)
                {
                    yield return GetEndReceiverInsuranceWithoutName(xmlInsurance, EndReceiverInsuranceKind.FAKCAF);
                }
                else if (tag == XmlTags.SD.KtgAmc)
                {
                    yield return GetEndReceiverInsurance(xmlInsurance, EndReceiverInsuranceKind.KTGAMC);
                }
                else if (tag == XmlTags.SD.UvgLaa)
                {
                    yield return GetEndReceiverInsurance(xmlInsurance, EndReceiverInsuranceKind.UVGLAA);
                }
                else if (tag == XmlTags.SD.UvgLaaSuva)
                {
                    // The Suva variant of the accident insurance tag yields the same UVGLAA kind
                    // as the plain one, but with a fixed name.
                    yield return GetEndReceiverInsuranceSuva(xmlInsurance, EndReceiverInsuranceKind.UVGLAA);
                }
                else if (tag == XmlTags.SD.UvgzLaac)
                {
                    yield return GetEndReceiverInsurance(xmlInsurance, EndReceiverInsuranceKind.UVGZLAAC);
                }
            }

            // Tax and statistics receivers come from the addressees, not from the insurances, and
            // are yielded after all insurance receivers.
            var xmlDistributors = GetXmlDistributors(Data);

            // At most one cantonal tax receiver is yielded, however many tax distributors exist.
            // It gets null as its constructor argument.
            if (xmlDistributors.WithName(XmlTags.SDC.CantonalTaxAdministration).Any())
            {
                yield return new EndReceiverCantonalTaxAdministration(null);
            }

            // Likewise, at most one statistical office receiver is yielded.
            if (xmlDistributors.WithName(XmlTags.SDC.SwissFederalStatisticalOffice).Any())
            {
                yield return new EndReceiverSwissFederalStatisticalOffice();
            }
        }

        /// <summary>
        /// Builds a receiver with the fixed name "Suva". As with the other helpers, a missing
        /// institution id attribute throws NullReferenceException.
        /// </summary>
        private EndReceiverInsurance GetEndReceiverInsuranceSuva(XElement xmlInsurance, EndReceiverInsuranceKind insuranceKind)
        {
            string name = "Suva";
            string id = xmlInsurance.Attribute(XmlTags.Attributes.InstitutionId).Value;

            return new EndReceiverInsurance(name, id, insuranceKind);
        }

        /// <summary>
        /// Needs both the insurance company name child and the institution id attribute; if either
        /// is missing, the .Value access throws NullReferenceException.
        /// </summary>
        private EndReceiverInsurance GetEndReceiverInsurance(XElement xmlInsurance, EndReceiverInsuranceKind insuranceKind)
        {
            string name = xmlInsurance.Element(XmlTags.SD.InsuranceCompanyName).Value;
            string id = xmlInsurance.Attribute(XmlTags.Attributes.InstitutionId).Value;

            return new EndReceiverInsurance(name, id, insuranceKind);
        }

        /// <summary>
        /// Used for insurance kinds that carry only an institution id, so the receiver's name is
        /// null.
        /// </summary>
        private EndReceiverInsurance GetEndReceiverInsuranceWithoutName(XElement xmlInsurance, EndReceiverInsuranceKind insuranceKind)
        {
            string id = xmlInsurance.Attribute(XmlTags.Attributes.InstitutionId).Value;

            return new EndReceiverInsurance(null, id, insuranceKind);
        }

        /// <summary>
        /// Gets information about the company.   
        /// </summary>
        /// <returns>
        /// Returns information about the company.
        /// </returns>
        public Company GetCompany()
        {
            // The company description, its name element and its HR/RC name element must all exist,
            // otherwise the chained Element calls throw NullReferenceException.
            XElement xmlCompanyDescription = GetXmlCompany(Data).Element(XmlTags.SD.CompanyDescription);
            string register = xmlCompanyDescription.Element(XmlTags.SD.Name).Element(XmlTags.SD.HrRcName).Value;

            XElement xmlAddress = xmlCompanyDescription.Element(XmlTags.SD.Address);

            // The seven address parts are read with GetChildValue in the order the Address
            // constructor takes them.
            var address = new Address(
                 xmlAddress.GetChildValue(XmlTags.SD.ComplementaryLine),
                 xmlAddress.GetChildValue(XmlTags.SD.Street),
                 xmlAddress.GetChildValue(XmlTags.SD.Postbox),
                 xmlAddress.GetChildValue(XmlTags.SD.Locality),
                 xmlAddress.GetChildValue(XmlTags.SD.ZipCode),
                 xmlAddress.GetChildValue(XmlTags.SD.City),
                 xmlAddress.GetChildValue(XmlTags.SD.Country));

            return new Company(register, address);
        }

        /// <summary>
        /// Gets the employees.    
        /// </summary>
        /// <returns>
        /// Returns the employees of the declaration.
        /// </returns>
        public IEnumerable<Employee> GetEmployees()
        {
            // Iterator over the staff's Person elements. Each employee is built only when the
            // caller reaches it.
            var xmlEmployees = GetXmlPersons(Data);

            foreach (XElement xmlEmployee in xmlEmployees)
            {
                // Every person must have a Particulars element, and that element must have a
                // social insurance identification child, or the next lines throw.
                XElement xmlParticulars = xmlEmployee.Element(XmlTags.SD.Particulars);
                XElement xmlSocialInsuranceIdentification = xmlParticulars.Element(XmlTags.SD.SocialInsuranceIdentification);

                // The id stays null for every employee built from a message.
                int? id = null;
                string socialInsuranceId = MessageDataExtractor.GetSocialInsuranceId(xmlSocialInsuranceIdentification);
                string avsInsuranceId = MessageDataExtractor.GetAvsInsuranceId(xmlSocialInsuranceIdentification);
                string lastName = MessageDataExtractor.GetLastname(xmlParticulars);
                string firstName = MessageDataExtractor.GetFirstname(xmlParticulars);
                Sex sex = MessageDataExtractor.GetSex(xmlParticulars);
                DateTime birthDay = MessageDataExtractor.GetDateOfBirh(xmlParticulars);
                CivilStatus civilStatus = MessageDataExtractor.GetCivilStatus(xmlParticulars);
                // Both helpers are lazy iterators, so the codes and exit dates are read from the
                // element only when the Employee's sequences are enumerated.
                IEnumerable<string> lppCodes = GetLppCodes(xmlEmployee);
                var entryDates = new List<DateTime>(); // not used in 3.0
                IEnumerable<DateTime> exitDates = GetExitDates(xmlEmployee);

                yield return new Employee(id, socialInsuranceId, avsInsuranceId, lastName, firstName, sex, birthDay, civilStatus, lppCodes, entryDates, exitDates);
            }
        }

        /// <summary>
        /// Yields one code for each BVG/LPP salary that has a non-empty code, in document order.
        /// Duplicates are kept, and a person without a BVG/LPP salary group yields an empty
        /// sequence.
        /// </summary>
        private IEnumerable<string> GetLppCodes(XElement xmlEmployee)
        {
            XElement xmlBvgLppSalaries = xmlEmployee.Element(XmlTags.SD.BvgLppSalaries);

            if (xmlBvgLppSalaries != null)
            {
                foreach (XElement xmlBvgLppSalary in xmlBvgLppSalaries.Elements(XmlTags.SD.BvgLppSalary))
                {
                    XElement xmlBvgLppCode = xmlBvgLppSalary.Element(XmlTags.SD.BvgLppCode);

                    if (xmlBvgLppCode != null)
                    {
                        string text = xmlBvgLppCode.Value;

                        // Salaries with a missing or empty code element are skipped rather than
                        // yielding an empty string.
                        if (!String.IsNullOrEmpty(text))
                        {
                            yield return text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields at most one date. The Work element is required: if it is missing, the chained
        /// Element call throws once enumeration begins.
        /// </summary>
        private IEnumerable<DateTime> GetExitDates(XElement xmlEmployee)
        {
            XElement xmlWithdrawalDate = xmlEmployee.Element(XmlTags.SD.Work).Element(XmlTags.SD.WithdrawalDate);

            if (xmlWithdrawalDate != null)
            {
                // The explicit conversion parses the element text as an XML date-time, and .Date
                // drops the time of day, so 2020-03-31T15:00 becomes 2020-03-31T00:00.
                yield return ((DateTime)xmlWithdrawalDate).Date;
            }
        }

        /// <summary>
        /// Gets the insurance information about the fund for occupational pensions.    
        /// </summary>
        /// <returns>
        /// Returns the insurance information about occupational pensions.
        /// </returns>
        public Insurance GetBvgLppInsurance()
        {
            // Single throws unless exactly one BVG/LPP insurance exists. Zero or two such
            // insurances both raise InvalidOperationException.
            return MessageDataExtractor.GetInsurance(GetXmlInsurances(Data).WithName(XmlTags.SD.BvgLpp).Single());
        }

        /// <summary>
        /// Gets the upload request.    
        /// </summary>
        /// <returns>
        /// Returns the upload request.
        /// </returns>
        public UploadRequest GetUploadRequest(FileInfo soapFile)
        {

            // All values are read from the current Data, so this is meant for a message that has
            // already been narrowed to one distributor, such as one produced by Split.
            string requestId = GetRequestId();
            DateTime transmissionDate = GetTransmissionDate();
            bool isTestCase = IsTestCase();
            bool isCompletionUnwanted = IsCompletionUnwanted();
            // Single throws InvalidOperationException when the message yields no end receiver or
            // more than one. For example, a message that still holds both an AHV/AVS insurance and
            // a tax distributor yields two.
            EndReceiver endReceiver = GetEndReceivers().Single();
            Substitution substitution = GetSubstitution();

            // soapFile is passed through unchanged and is not read or checked here.
            return new UploadRequest(requestId, transmissionDate, soapFile, isTestCase, isCompletionUnwanted, substitution, endReceiver);
        }

        #region Privates
        /// <summary>
        /// Returns null when the root has no request context. Every request-context getter and
        /// setter above then throws on its first member access.
        /// </summary>
        private XElement GetXmlRequestContext()
        {
            return GetXmlRoot().Element(XmlTags.SDC.RequestContext);
        }

        /// <summary>
        /// Splits the declaration into zero or more logical parts with the same request id.
        /// The split criterium is the endreceiver (insurance or authority). 
        /// </summary>
        /// <typeparam name="T">
        /// The type of declaration.
        /// </typeparam>
        /// <returns>
        /// Returns zero or more declarations.
        /// The parts are logically part of the uploadrequest.
        /// All messages will contain the same request id.
        /// </returns>
        protected IEnumerable<T> Split<T>(Func<XDocument, T> instanceCreator) where T : AbstractUploadRequest
        {
            // Logging is passed as lambdas. Because this is an iterator, "Start of split" is
            // written only when enumeration begins.
            LogBuffer.WriteLine(() => "Start of split");
            LogBuffer.WriteLine(() => "Full data:\n" + Data.AsText());

            // The distributors are taken from the original Data and put into a list before any
            // copy is made. They serve only as templates for name and id comparisons.
            List<XElement> xmlDistributors = GetXmlProcessedDistributors(Data).ToList();

            // One part is produced per processed distributor. For example, with flags true, false,
            // true the result has two parts, and with none true it is empty.
            for (int i = 0; i < xmlDistributors.Count; i++)
            {
                XElement xmlDistributor = xmlDistributors[i];
                // new XDocument(Data) makes a deep copy, so pruning one part never touches Data or
                // the other parts. All parts keep the original request id.
                T declaration = GetDeclaration(instanceCreator, new XDocument(Data), xmlDistributor);
                LogBuffer.WriteLine(() => "Split data:\n" + declaration.Data.AsText());

                yield return declaration;
            }

            // Written only if the caller enumerates to the end; an early break skips it.
            LogBuffer.WriteLine(() => "End of split");
        }

        /// <summary>
        /// Keeps only distributors whose ProcessByDistributor text parses as true.
        /// </summary>
        private IEnumerable<XElement> GetXmlProcessedDistributors(XDocument xmlData)
        {
            return GetXmlDistributors(xmlData).Where(e => IsProcessedXmlDistributor(e));
        }

        private bool IsProcessedXmlDistributor(XElement xmlDistributor)
        {
            // Every distributor must have a ProcessByDistributor child, otherwise this throws
            // NullReferenceException.
            string processByDistributorText = xmlDistributor.Element(XmlTags.SDC.ProcessByDistributor).Value;

            // Boolean.Parse accepts "true" or "false" in any letter case, with surrounding white
            // space. Any other text, such as "1", throws FormatException.
            return Boolean.Parse(processByDistributorText);
        }

        /// <summary>
        /// Returns every child element of Job/Addressees, whatever its name, so every addressee
        /// element counts as a distributor.
        /// </summary>
        private IEnumerable<XElement> GetXmlDistributors(XDocument xmlData)
        {
            return GetXmlRoot(xmlData).Element(XmlTags.SDC.Job).Element(XmlTags.SDC.Addressees).Elements();
        }

        /// <summary>
        /// Turns a copy of the whole message into one distributor's part and wraps it with the
        /// caller's factory.
        /// </summary>
        private T GetDeclaration<T> (
            Func<XDocument, T> instanceCreator,
            XDocument xmlData,
            XElement xmlDistributor)
        {
            // Order matters. Salary elements go first, so that the groups they leave empty, and
            // then the persons left without groups, can be found and removed. Counters are updated
            // last, from what remains.
            RemoveUnnecessaryXmlDistributors(xmlData, xmlDistributor);
            RemoveUnnecessaryXmlInsurances(xmlData, xmlDistributor);
            // Example: a person who has only a TaxSalaries group, in a part for an AHV/AVS
            // distributor, loses the tax salary here. The now-empty group is then removed, and
            // then the person.
            RemoveUnnecessaryXmlSalaries(xmlData, xmlDistributor);
            RemoveEmptyXmlSalaries(xmlData);
            RemoveEmptyXmlPersons(xmlData);
            RemoveUnnecessaryXmlSalaryTotals(xmlData, xmlDistributor);
            UpdateXmlSalaryCounters(xmlData);

            return instanceCreator(xmlData);
        }

        /// <summary>
        /// Keeps in the copy only the distributor that matches the chosen one by local name and
        /// InstitutionIdRef, and removes all others from Addressees.
        /// </summary>
        private void RemoveUnnecessaryXmlDistributors(XDocument xmlData, XElement xmlDistributor)
        {
            GetXmlDistributors(xmlData).Where(e => !IsXmlDistributorSameAsXmlDistributor(xmlDistributor, e)).Remove<XElement>();
        }

        /// <summary>
        /// Local names are compared, so a match does not depend on the namespace of the elements.
        /// </summary>
        private bool IsXmlDistributorSameAsXmlDistributor(XElement firstXmlDistributor, XElement secondXmlDistributor)
        {
            string typeOfA = firstXmlDistributor.Name.LocalName;
            string typeOfB = secondXmlDistributor.Name.LocalName;
            string idOfA = firstXmlDistributor.GetAttributeValue(XmlTags.Attributes.InstitutionIdRef);
            string idOfB = secondXmlDistributor.GetAttributeValue(XmlTags.Attributes.InstitutionIdRef);

            return AreEqual(typeOfA, typeOfB, idOfA, idOfB);
        }

        /// <summary>
        /// Removes from the copy each insurance that does not match the chosen distributor's type
        /// and id.
        /// </summary>
        private void RemoveUnnecessaryXmlInsurances(XDocument xmlData, XElement xmlDistributor)
        {
            GetXmlInsurances(xmlData).Where(e => !IsXmlDistributorSameAsXmlInsurance(xmlDistributor, e)).Remove<XElement>();
        }

        /// <summary>
        /// All children of Company/Insurances, whatever their names.
        /// </summary>
        private IEnumerable<XElement> GetXmlInsurances (XDocument xmlData)
        {
            return GetXmlCompany(xmlData).Element(XmlTags.SD.Insurances).Elements();
        }

        /// <summary>
        /// The path Root/SalaryDeclaration/Company must exist, or the chained Element calls throw
        /// NullReferenceException. Every company-based helper depends on it.
        /// </summary>
        private XElement GetXmlCompany(XDocument xmlData)
        {
            return GetXmlRoot(xmlData).Element(XmlTags.SDC.SalaryDeclaration).Element(XmlTags.SD.Company);
        }

        /// <summary>
        /// Compares a distributor with an insurance. A Suva insurance has the suffix stripped so
        /// that it matches the plain distributor type.
        /// </summary>
        private bool IsXmlDistributorSameAsXmlInsurance(XElement xmlDistributor, XElement xmlInsurance)
        {
            string typeOfA = xmlDistributor.Name.LocalName;
            string typeOfB = xmlInsurance.Name.LocalName;

            // Stripping five characters removes exactly "-Suva", so a tag named "X-Suva" is
            // compared as "X".
            if (typeOfB.EndsWith("-Suva"))
            {
                typeOfB = typeOfB.Substring(0, typeOfB.Length - 5);
            }

            string idOfA = xmlDistributor.GetAttributeValue(XmlTags.Attributes.InstitutionIdRef);
            // Insurances carry their own InstitutionId, while distributors refer to it through
            // InstitutionIdRef.
            string idOfB = xmlInsurance.GetAttributeValue(XmlTags.Attributes.InstitutionId);

            return AreEqual(typeOfA, typeOfB, idOfA, idOfB);
        }

        /// <summary>
        /// Removes from the copy every salary element whose mapped distributor type or reference id
        /// differs from the chosen distributor's.
        /// </summary>
        private void RemoveUnnecessaryXmlSalaries(XDocument xmlData, XElement xmlDistributor)
        {
            GetXmlSalaryElements(xmlData).Where(e => !IsXmlSalaryForXmlDistributor(e, xmlDistributor)).Remove<XElement>();
        }

        /// <summary>
        /// Flattens the children of all salary groups of all persons into one sequence.
        /// </summary>
        private IEnumerable<XElement> GetXmlSalaryElements(XDocument xmlData)
        {
            return GetXmlSalaryGroups(xmlData).Elements();
        }

        /// <summary>
        /// The salary groups of a person are those direct children whose tags are among the eight
        /// group tags (AHV/AVS, UVG/LAA, UVGZ/LAAC, KTG/AMC, BVG/LPP, FAK/CAF, tax, statistics).
        /// </summary>
        private IEnumerable<XElement> GetXmlSalaryGroups(XDocument xmlData)
        {
            HashSet<XName> salaryGroupTags = AbstractUploadRequest.salaryGroupTags;

            return GetXmlPersons(xmlData).Elements().Where(e => salaryGroupTags.Contains(e.Name));
        }

        /// <summary>
        /// Only Person children of Company/Staff are considered. Staff must exist.
        /// </summary>
        private IEnumerable<XElement> GetXmlPersons(XDocument xmlData)
        {
            return GetXmlCompany(xmlData).Element(XmlTags.SD.Staff).Elements(XmlTags.SD.Person);
        }

        /// <summary>
        /// Maps the salary element's tag to a distributor name. Tax salaries and tax annuities both
        /// map to the cantonal tax administration, and statistic salaries map to the statistical
        /// office.
        /// </summary>
        private bool IsXmlSalaryForXmlDistributor(XElement xmlSalary, XElement xmlDistributor)
        {
            IDictionary<XName, string> dictionary = AbstractUploadRequest.salaryElementTagToDistributorName;

            string typeOfA = xmlDistributor.Name.LocalName;
            // Any child of a salary group whose tag is not one of the nine mapped salary tags
            // makes the indexer throw KeyNotFoundException.
            string typeOfB = dictionary[xmlSalary.Name];
            string idOfA = xmlDistributor.GetAttributeValue(XmlTags.Attributes.InstitutionIdRef);
            string idOfB = xmlSalary.GetAttributeValue(XmlTags.Attributes.InstitutionIdRef);

            return AreEqual(typeOfA, typeOfB, idOfA, idOfB);
        }

        /// <summary>
        /// Removes the salary groups that the previous step left without child elements.
        /// </summary>
        private void RemoveEmptyXmlSalaries(XDocument xmlData)
        {
            GetXmlSalaryGroups(xmlData).Where(e => !e.HasElements).Remove<XElement>();
        }

        /// <summary>
        /// Removes persons left without any salary group, so a part contains only people with data
        /// for its distributor.
        /// </summary>
        private void RemoveEmptyXmlPersons(XDocument xmlData)
        {
            GetXmlPersons(xmlData).Where(e => !HasXmlPersonAtLeastOneXmlSalary(e)).Remove<XElement>();
        }

        /// <summary>
        /// True as soon as one direct child is a salary group. An empty group would still count, so
        /// empty groups must be removed first.
        /// </summary>
        private bool HasXmlPersonAtLeastOneXmlSalary(XElement xmlPerson)
        {
            HashSet<XName> salaryGroupTags = AbstractUploadRequest.salaryGroupTags;

            return xmlPerson.Elements().Where(e => salaryGroupTags.Contains(e.Name)).Any();
        }

        /// <summary>
        /// Removes the salary totals that belong to other distributors.
        /// </summary>
        private void RemoveUnnecessaryXmlSalaryTotals(XDocument xmlData, XElement xmlDistributor)
        {
            GetXmlSalaryTotals(xmlData).Where(e => !IsXmlSalaryTotalForXmlDistributor(xmlDistributor, e)).Remove<XElement>();
        }

        /// <summary>
        /// Company/SalaryTotals must exist, otherwise this throws NullReferenceException.
        /// </summary>
        private IEnumerable<XElement> GetXmlSalaryTotals(XDocument xmlData)
        {
            return GetXmlCompany(xmlData).Element(XmlTags.SD.SalaryTotals).Elements();
        }

        private bool IsXmlSalaryTotalForXmlDistributor(XElement xmlDistributor, XElement xmlSalaryTotal)
        {
            // Only five total tags are mapped (AHV/AVS, UVG/LAA, UVGZ/LAAC, KTG/AMC, FAK/CAF). Any
            // other child of SalaryTotals makes the indexer throw KeyNotFoundException.
            IDictionary<XName, string> dictionary = AbstractUploadRequest.salaryTotalTagToDistributorName;

            string typeOfA = xmlDistributor.Name.LocalName;
            string typeOfB = dictionary[xmlSalaryTotal.Name];
            string idOfA = xmlDistributor.GetAttributeValue(XmlTags.Attributes.InstitutionIdRef);
            string idOfB = xmlSalaryTotal.GetAttributeValue(XmlTags.Attributes.InstitutionIdRef);

            return AreEqual(typeOfA, typeOfB, idOfA, idOfB);
        }

        /// <summary>
        /// Ordinal string equality. Two missing ids (both null) count as equal, so a distributor
        /// without InstitutionIdRef matches salaries and totals that also lack it.
        /// </summary>
        private bool AreEqual(string typeOfA, string typeOfB, string idOfA, string idOfB)
        {
            return typeOfA == typeOfB && idOfA == idOfB;
        }

        /// <remarks>
        /// Must be used after the salaries have been removed.
        /// </remarks>
        private void UpdateXmlSalaryCounters(XDocument xmlData)
        {
            // The keys are the nine salary element tags, each mapped to the counter element that
            // records how many of them exist.
            IDictionary<XName, XName> dictionary = AbstractUploadRequest.salaryGroupTagToSalaryCounterTag;

            // Every tag starts at zero, so a tag whose salaries were all pruned still gets its
            // counter reset to 0.
            var dictionary1 = dictionary.Keys.ToDictionary(e => e, e => 0);

            foreach (XElement xmlSalary in GetXmlSalaryElements(xmlData))
            {
                XName tag = xmlSalary.Name;
                // Every remaining salary element is one of the nine keys, since any other tag
                // would already have thrown when salaries were pruned.
                dictionary1[tag]++;
            }

            foreach (XName tag in dictionary.Keys)
            {
                XName salaryCounterTag = dictionary[tag];
                // Company/SalaryCounters must exist. A missing individual counter element is
                // skipped, not created.
                XElement xmlSalaryCounter = GetXmlSalaryCounter(xmlData, salaryCounterTag);

                if (xmlSalaryCounter != null)
                {
                    int newCount = dictionary1[tag];
                    // Example: if a part keeps two AHV/AVS salaries, NumberOfAhvAvsSalaryTags
                    // becomes 2, and every other counter that exists becomes 0.
                    xmlSalaryCounter.SetValue(newCount);
                }
            }
        }

        /// <summary>
        /// Looks up one counter directly under Company/SalaryCounters and returns null when that
        /// counter is absent.
        /// </summary>
        private XElement GetXmlSalaryCounter(XDocument xmlData, XName salaryCounterTag)
        {
            return GetXmlCompany(xmlData).Element(XmlTags.SD.SalaryCounters).Element(salaryCounterTag);
        }

        // See (Anlage3_1 - Anmeldeprogramm plus.pdf/3.5.4 Zusammenstellung der Sammelmeldung/Löschung der nicht benötigten Lohnart- und Leistungstags/ page 98):
        // "bei der Selektion [...] das gesamte Polygon [...]"
        private static readonly HashSet<XName> salaryGroupTags = new HashSet<XName>()
        {
            XmlTags.SD.AhvAvsSalaries,
            XmlTags.SD.UvgLaaSalaries,
            XmlTags.SD.UvgzLaacSalaries,
            XmlTags.SD.KtgAmcSalaries,
            XmlTags.SD.BvgLppSalaries,
            XmlTags.SD.FakCafSalaries,
            XmlTags.SD.TaxSalaries,
            XmlTags.SD.StatisticSalaries
        };

        // The relation defines an additional restriction, specific to this software.
        private static readonly IDictionary<XName, string> salaryElementTagToDistributorName = new Dictionary<XName, string>()
        {
            { XmlTags.SD.AhvAvsSalary, XmlTags.SD.AhvAvs.LocalName },
            { XmlTags.SD.UvgLaaSalary, XmlTags.SD.UvgLaa.LocalName },
            { XmlTags.SD.UvgzLaacSalary, XmlTags.SD.UvgzLaac.LocalName },
            { XmlTags.SD.KtgAmcSalary, XmlTags.SD.KtgAmc.LocalName },
            { XmlTags.SD.BvgLppSalary, XmlTags.SD.BvgLpp.LocalName },
            { XmlTags.SD.FakCafSalary, XmlTags.SD.FakCaf.LocalName },
            { XmlTags.SD.TaxSalary, XmlTags.SD.CantonalTaxAdministration.LocalName },
            { XmlTags.SD.TaxAnnuity, XmlTags.SD.CantonalTaxAdministration.LocalName },
            { XmlTags.SD.StatisticSalary, XmlTags.SD.SwissFederalStatisticalOffice.LocalName }
        };

        // The relation defines an additional restriction, specific to this software.
        private static readonly IDictionary<XName, string> salaryTotalTagToDistributorName = new Dictionary<XName, string>()
        {
            { XmlTags.SD.AhvAvsTotals, XmlTags.SD.AhvAvs.LocalName },
            { XmlTags.SD.UvgLaaTotals, XmlTags.SD.UvgLaa.LocalName },
            { XmlTags.SD.UvgzLaacTotals, XmlTags.SD.UvgzLaac.LocalName },
            { XmlTags.SD.KtgAmcTotals, XmlTags.SD.KtgAmc.LocalName },
            { XmlTags.SD.FakCafTotals, XmlTags.SD.FakCaf.LocalName }
        };

        // The relation is taken from the Brirelio 3.0 message specification.
        private static readonly IDictionary<XName, XName> salaryGroupTagToSalaryCounterTag = new Dictionary<XName, XName>()
        {
            { XmlTags.SD.AhvAvsSalary, XmlTags.SD.NumberOfAhvAvsSalaryTags },
            { XmlTags.SD.UvgLaaSalary, XmlTags.SD.NumberOfUvgLaaTags },
            { XmlTags.SD.UvgzLaacSalary, XmlTags.SD.NumberOfUvgzLaacTags },
            { XmlTags.SD.KtgAmcSalary, XmlTags.SD.NumberOfKtgAmcTags },
            { XmlTags.SD.BvgLppSalary, XmlTags.SD.NumberOfBvgLppTags },
            { XmlTags.SD.FakCafSalary, XmlTags.SD.NumberOfFakCafTags },
            { XmlTags.SD.TaxSalary, XmlTags.SD.NumberOfTaxSalaryTags },
            { XmlTags.SD.TaxAnnuity, XmlTags.SD.NumberOfTaxAnnuityTags },
            { XmlTags.SD.StatisticSalary, XmlTags.SD.NumberOfStatisticSalaryTags }
        };
        #endregion
    }
}
