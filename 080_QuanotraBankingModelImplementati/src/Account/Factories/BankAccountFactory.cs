/*
 * Builds bank accounts in two forms, IBAN and BVR, both deriving from BankAccount. For JSON, the
 * constructor hands the Factory base several kinds of converter. Some map each referenced
 * interface to its concrete model class. Others send validation reports and accounting plans
 * through their own factories. One chooses the concrete account class from the Type field. The two
 * Create methods build accounts from values and leave two constructor arguments unset.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Payment;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Globalization;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class BankAccountFactory : Factory<IBankAccount, BankAccount>, IBankAccountFactory
    {
        /// <summary>
        /// Typed BVR and IBAN plan properties get their own converters. Each one turns the JSON
        /// object back into text and hands it to the IAccountingPlanFactory obtained from
        /// InterfaceProvider. Those plans are therefore built by that factory's own converters,
        /// including its Type-based choice of plan class, and not by the serializer in hand.
        /// </summary>
        public BankAccountFactory()
            : base(
                  new InterfaceConverter<IFinancialInstitution, Payment.FinancialInstitution>(),
                  new InterfaceConverter<IAddress, Payment.Address>(),
                  new InterfaceConverter<IParty, Payment.Party>(),
                  new InterfaceConverter<IOrderGenerationOptions, Payment.OrderGenerationOptions>(),
                  new InterfaceConverter<IAccountingOptions, AccountingOptions>(),
                  new InterfaceConverter<IBvrReferenceFormat, BvrReferenceFormat>(),
                  new FactoryElementConverter<Model.Validation.Factories.IValidationReportFactory, Model.Validation.IValidationReport>(),
                  new FactoryElementConverter<IAccountingPlanFactory, IAccountingPlan>(),
                  new LambdaConverter<IBvrAccountingPlan>((jo, serializer) => InterfaceProvider.Provide<IAccountingPlanFactory>().CreateFromJson(jo.ToString())),
                  new LambdaConverter<IIbanAccountingPlan>((jo, serializer) => InterfaceProvider.Provide<IAccountingPlanFactory>().CreateFromJson(jo.ToString())),
                  new InterfaceConverter<IAccount, Payment.Account>(),
                  new LambdaConverter<BankAccount>((JObject jo, JsonSerializer serializer) =>
                  {
                      // For example, a Type naming the Bvr member makes the whole object
                      // deserialize as BvrAccount, using the serializer given to the lambda.
                      var type = ((string)jo["Type"]).ToEnum<BankAccountType>();

                      switch (type)
                      {
                          case BankAccountType.Iban:
                              return jo.ToObject<IbanAccount>(serializer);

                          case BankAccountType.Bvr:
                              return jo.ToObject<BvrAccount>(serializer);

                          // Any other BankAccountType value throws an ArgumentException with the
                          // value in the message.
                          default:
                              throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Bank account type {0} not supported", type));
                      }
                  })
              )
        {
        }

        /// <summary>
        /// Checks no argument here. Identification, iban, currency and the plan list are forwarded
        /// as given.
        /// </summary>
        public IIbanAccount CreateIban(
            Guid identification,
            string title,
            string description,
            Guid? bankId,
            IFinancialInstitution bankBranch,
            string importPath,
            IEnumerable<IAccountingPlan> accountingPlans,
            IAccountingPlan defaultAccountingPlan,
            string iban,
            string currency,
            string ownerName,
            IAddress ownerAddress,
            IOrderGenerationOptions generationOptions,
            IAccountingOptions accountingOptions,
            string eBankingUrl,
            string downloadsPath)
        {
            // The sixth and eighth constructor arguments, after bankBranch and after importPath,
            // are always null here, because this method has no parameters to supply them.
            return new IbanAccount(
                identification,
                title,
                description,
                bankId,
                bankBranch,
                null,
                importPath,
                null,
                accountingPlans,
                defaultAccountingPlan,
                iban,
                currency,
                ownerName,
                ownerAddress,
                generationOptions,
                accountingOptions,
                eBankingUrl,
                downloadsPath);
        }

        /// <summary>
        /// Refers to an IBAN account only by its Guid in ibanAccountId. Whether that account exists
        /// is not checked here.
        /// </summary>
        public IBvrAccount CreateBvr(
            Guid identification,
            string title,
            string description,
            Guid? bankId,
            IFinancialInstitution bankBranch,
            string importPath,
            IEnumerable<IAccountingPlan> accountingPlans,
            IAccountingPlan defaultAccountingPlan,
            string bvrNumber,
            string qrIban,
            Guid ibanAccountId,
            string cresusFilePrefix,
            IBvrReferenceFormat referenceFormat,
            string beneficiaryName,
            IAddress beneficiaryAddress)
        {
            // As in CreateIban, the arguments after bankBranch and after importPath are fixed to
            // null.
            return new BvrAccount(
                identification,
                title,
                description,
                bankId,
                bankBranch,
                null,
                importPath,
                null,
                accountingPlans,
                defaultAccountingPlan,
                bvrNumber,
                qrIban,
                ibanAccountId,
                cresusFilePrefix,
                referenceFormat,
                beneficiaryName,
                beneficiaryAddress);
        }
    }
}
