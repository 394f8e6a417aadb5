namespace Quanotra.Banking.Shell
{
    /// <summary>
    /// Transport between the shell and its front end, chosen by the "UseCommunication" setting
    /// (Http by default; Messaging, window messages, is refused at start).
    /// </summary>
    enum CommunicationProtocol
    {
        Http,
        Messaging
    }
}
