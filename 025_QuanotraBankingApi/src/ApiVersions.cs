namespace Quanotra.Banking.Api
{
    public static class ApiVersions
    {
        /// <summary>
        /// Digits of the version the routes carry, MAJOR.MINOR.BUGFIX.
        /// </summary>
        public const int CURRENT = 3;
    }
}
