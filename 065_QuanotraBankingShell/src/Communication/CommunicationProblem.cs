namespace Quanotra.Banking.Shell.Communication
{
    /// <summary>
    /// Fault the simulateCommunicationProblem route makes the shell's routes play: answer 404,
    /// or wait a minute before answering.
    /// </summary>
    enum CommunicationProblem
    {
        None,
        NotFound,
        SlowCommunication
    }
}
