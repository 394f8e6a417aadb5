/*
 * Engine-side copy of a company that keeps only its name and address, built either from the model
 * company through FromModel or directly through the constructor. Model types are written fully
 * qualified because this class is also named Company.
 */
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{


    public sealed class Company 
    {
        public static Company FromModel(Quanotra.Brirelio.Model.Company source)
        {
            var cd = source.CompanyDescription;

            return new Company (cd.Name.HrRcName, cd.Address);
        }

        public Company(string name, Quanotra.Brirelio.Model.Address address)
        {
            this.name = name;
            this.address = address;
        }


        private readonly string name;
        private readonly Quanotra.Brirelio.Model.Address address;

        public string Name
        {
            get { return this.name; }
        }

        public Quanotra.Brirelio.Model.Address Address
        {
            get { return this.address; }
        }
    }
}
