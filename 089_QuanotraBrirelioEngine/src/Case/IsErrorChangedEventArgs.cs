/*
 * Event data carrying a case's current state along with its error and substitution flags at the
 * time of the change; the constructor copies all three, and every property stays publicly settable
 * afterwards.
 */
using System;


namespace Quanotra.Brirelio.Engine.Case
{
    public class IsErrorChangedEventArgs : EventArgs
    {
        public IsErrorChangedEventArgs(CaseState currentState, bool isError, bool isSubstituted)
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
