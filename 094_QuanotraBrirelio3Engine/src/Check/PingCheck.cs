/*
 * Checks that the service can be reached by sending a PingRequest over an unsecured web service
 * and reading back the server time. Success is recorded only after the reply has been parsed into
 * a PingResponse. Any exception thrown before that point leaves isSuccess false.
 */
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;
using System;

namespace Quanotra.Brirelio3.Engine.Check
{
    public sealed class PingCheck
        : AbstractCheck
    {
        public PingCheck(BrirelioEngine engine)
            : base(engine)
        {
            this.isSuccess = false;
        }


        protected override void ExecuteCheck()
        {
            BrirelioWebService service = this.Engine.BuildUnsecuredWebService();

            PingRequest request = new PingRequest();
            RequestData = request.AsText();
            ResponseData = service.Call(RequestData);
            PingResponse response = ResponseData.ToXDocument().ToPingResponse();

            this.resultTime = response.SystemDateTime;
            // This is set last, so a failure while calling or parsing leaves the check
            // unsuccessful.
            this.isSuccess = true;
        }

        public override bool IsSuccess { get { return this.IsFinished && this.isSuccess; } }

        public DateTime ResultTime { get { this.AssertIsFinishedWithoutError(); return this.resultTime; } }


        private bool isSuccess;
        private DateTime resultTime;
    }
}
