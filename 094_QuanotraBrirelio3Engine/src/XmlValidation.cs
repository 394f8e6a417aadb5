/*
 * Builds the XML validator from three XSD schemas embedded as resources in this assembly; the
 * engine calls it once per instance.
 */
using Quanotra.Common.Support;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Quanotra.Brirelio3.Engine
{
    public static class XmlValidation
    {
        private static readonly string xsdSalaryDeclarationServiceTypesPath = "Quanotra.Brirelio3.Engine.Resources.SalaryDeclarationServiceTypes.xsd";
        private static readonly string xsdSalaryDeclarationContainerPath = "Quanotra.Brirelio3.Engine.Resources.SalaryDeclarationContainer.xsd";
        private static readonly string xsdSalaryDeclarationPath = "Quanotra.Brirelio3.Engine.Resources.SalaryDeclaration.xsd";
        
        public static XmlValidator BuildXmlValidator()
        {
            var assembly = Assembly.GetExecutingAssembly();
            // These are manifest resource names, so each must match an embedded resource exactly;
            // they are handed to XmlValidator.Create in this order.
            var resources = new List<string> { xsdSalaryDeclarationServiceTypesPath, xsdSalaryDeclarationContainerPath, xsdSalaryDeclarationPath };
            return XmlValidator.Create(assembly, resources);
        }
    }
}
