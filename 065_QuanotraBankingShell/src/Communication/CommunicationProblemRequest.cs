/*
 * An immutable pair of an activation flag and a CommunicationProblem. Default builds a new
 * inactive request with CommunicationProblem.None on every read, so callers never share one
 * instance.
 */
namespace Quanotra.Banking.Shell.Communication
{
    class CommunicationProblemRequest
    {
        public CommunicationProblemRequest(bool activated, CommunicationProblem problem)
        {
            Activated = activated;
            Problem = problem;
        }

        public bool Activated
        {
            get;
        }


        public CommunicationProblem Problem
        {
            get;
        }


        public static CommunicationProblemRequest Default
        {
            get
            {
                return new CommunicationProblemRequest(false, CommunicationProblem.None);
            }
        }
    }
}
