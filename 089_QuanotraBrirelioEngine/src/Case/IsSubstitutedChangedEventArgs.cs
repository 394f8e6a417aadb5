/*
 * Event data with the same shape as IsErrorChangedEventArgs: the case's current state plus its
 * error and substitution flags, copied by the constructor into publicly settable properties.
 */
using System;

namespace Quanotra.Brirelio.Engine.Case
{
    public class IsSubstitutedChangedEventArgs : EventArgs
    {
        public IsSubstitutedChangedEventArgs(CaseState currentState, bool isError, bool isSubstituted)
        {
            this.CurrentState = currentState;
            this.IsError = isError;
            this.IsSubstituted = isSubstituted;
        }

        public CaseState CurrentState
        {
            get;
            set;
        }

        public bool IsError
        {
            get;
            set;
        }

        public bool IsSubstituted
        {
            get;
            set;
        }
    }
}
