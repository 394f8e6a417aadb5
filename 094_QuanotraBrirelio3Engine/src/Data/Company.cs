/*
 * Immutable pair of a company name and its Address. Neither value is checked for null.
 */
using System;

namespace Quanotra.Brirelio3.Engine.Data
{
    public sealed class Company
    {
        public Company(String name, Address address)
        {
            this.name = name;
            this.address = address;
        }

        public String Name
        {
            get
            {
                return this.name;
            }
        }

        public Address Address
        {
            get
            {
                return this.address;
            }
        }

        private readonly String name;
        private readonly Address address;
    }
}
