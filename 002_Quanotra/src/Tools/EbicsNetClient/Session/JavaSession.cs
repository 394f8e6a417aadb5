namespace Quanotra.Tools.EbicsNetClient.Session {
    /// <summary>
    /// Entities session for the java based client
    /// </summary>
    internal class JavaSession : Session {
        /// <summary>
        /// Fixes the type to Java, which is the value SessionConverter checks when restoring a
        /// session from JSON.
        /// </summary>
        public JavaSession() : base(SessionTypes.Java) { }
    }
}
