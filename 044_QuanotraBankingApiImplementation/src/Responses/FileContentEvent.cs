using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    /// <summary>
    /// Event containing information about the result of a ebics file download operation.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Implementation.Responses.Event"/>
    internal sealed class FileContentEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileContentEvent"/> class.
        /// </summary>
        /// <param name="file">The file.</param>
        public FileContentEvent(IFile file) : base(EventType.FileContent)
        {
            // Holds the downloaded file reference as given, and is raised with the FileContent
            // event type.
            File = file;
        }

        /// <summary>
        /// Gets the formatted document content.
        /// </summary>
        /// <value>The formatted document content.</value>
        public IFile File { get; }
    }
}
