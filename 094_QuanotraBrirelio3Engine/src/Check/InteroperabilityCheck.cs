/*
 * Checks that the service round-trips data correctly. It sends a fixed accented string, two
 * decimal operands, the local time and the monitoring id through a secured web service. It then
 * compares the reply with values worked out locally. ExecuteCheck stores the reply fields.
 * IsSuccess combines the server's own correctness flags with local checks of the lowercase string,
 * the sum, the difference and the clock offset.
 */
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.ToolBox;
using System;

namespace Quanotra.Brirelio3.Engine.Check
{
    public sealed class InteroperabilityCheck
        : AbstractCheck
    {
        public InteroperabilityCheck(BrirelioEngine engine)
            : this(engine, InteroperabilityCheck.Operand2DefaultValue)
        {
        }

        public InteroperabilityCheck(BrirelioEngine engine, decimal operand2)
            : base(engine)
        {
            this.text = InteroperabilityCheck.TextValue;

            this.operand1 = InteroperabilityCheck.Operand1Value;
            // Operand2 comes from the caller, and IsValidSecondOperand can be used to check it
            // beforehand.
            this.operand2 = operand2.Ensure2Decimals();
        }


        protected override void ExecuteCheck()
        {
            BrirelioWebService service = this.Engine.BuildSecuredWebService();
            // The time is taken before the request is built and is sent with it.
            // IsResultTimeCorrect later compares it with the server's SystemDateTime.
            this.time = DateTime.Now;

            InteroperabilityCheckRequest request = new InteroperabilityCheckRequest(this.text, this.operand1, this.operand2, this.time, this.Engine.MonitoringId);
            RequestData = request.AsText();
            ResponseData = service.Call(RequestData);
            InteroperabilityCheckResponse response = ResponseData.ToXDocument().ToInteroperabilityCheckResponse();

            this.isTextCorrect = response.UmlautStringIsCorrect;
            this.isOperand1Correct = response.FirstOperandIsCorrect;
            this.resultText = response.UmlautString;
            this.resultAddition = response.AdditionResult;
            this.resultSubstraction = response.SubstractionResult;
            this.resultTime = response.SystemDateTime;
        }

        public override bool IsSuccess
        {
            get
            {
                // Because && stops at the first false value, the asserting getters below are only
                // reached once IsFinished is true and ErrorOccured is false.
                return this.IsFinished
                    && !this.ErrorOccured
                    && this.IsTextCorrect
                    && this.IsOperand1Correct
                    && this.IsResultTextCorrect
                    && this.IsResultAdditionCorrect
                    && this.IsResultSubstractionCorrect
                    && this.IsResultTimeCorrect;
            }
        }

        public string Text { get { return this.text; } }
        public decimal Operand1 { get { return this.operand1; } }
        public decimal Operand2 { get { return this.operand2; } }
        public DateTime Time { get { this.AssertIsFinishedWithoutError(); return this.time; } }
        public bool IsTextCorrect { get { this.AssertIsFinishedWithoutError(); return this.isTextCorrect; } }
        public bool IsOperand1Correct { get { this.AssertIsFinishedWithoutError(); return this.isOperand1Correct; } }
        public string ResultText { get { this.AssertIsFinishedWithoutError(); return this.resultText; } }
        public decimal ResultAddition { get { this.AssertIsFinishedWithoutError(); return this.resultAddition; } }
        public decimal ResultSubstraction { get { this.AssertIsFinishedWithoutError(); return this.resultSubstraction; } }
        public DateTime ResultTime { get { this.AssertIsFinishedWithoutError(); return this.resultTime; } }
        public bool IsResultTextCorrect { get { return this.ResultText == InteroperabilityCheck.ResultTextValue; } }
        /// <summary>
        /// With the defaults, 999000000000.00 + 1.00 gives an expected 999000000001.00, and
        /// subtraction gives 998999999999.00.
        /// </summary>
        public bool IsResultAdditionCorrect { get { decimal TotalExpected = this.Operand1 + this.Operand2; return this.ResultAddition == TotalExpected; } }
        public bool IsResultSubstractionCorrect { get { decimal TotalExpected = this.Operand1 - this.Operand2; return this.ResultSubstraction == TotalExpected; } }
        /// <summary>
        /// Duration makes the difference absolute, so the server clock may be up to MaximumDelta
        /// ahead of or behind the local send time.
        /// </summary>
        public bool IsResultTimeCorrect { get { TimeSpan delta = (this.Time - this.ResultTime).Duration(); return delta <= InteroperabilityCheck.MaximumDelta; } }

        /// <summary>
        /// Accepts values strictly between -10^12 and 10^12 with at most two decimals. For example,
        /// Math.Round(1.005, 2) is not equal to 1.005, so 1.005 is rejected. The value
        /// 1000000000000 is rejected as too large.
        /// </summary>
        public static bool IsValidSecondOperand(decimal secondOperand)
        {
            bool tooSmall = secondOperand <= -1000000000000M;
            bool tooLarge = secondOperand >= 1000000000000M;
            bool tooManyDecimals = Math.Round(secondOperand, 2) != secondOperand;
            return !(tooSmall || tooLarge || tooManyDecimals);
        }

        private readonly string text;
        private readonly decimal operand1;
        private readonly decimal operand2;
        private DateTime time;
        private bool isTextCorrect;
        private bool isOperand1Correct;
        private string resultText;
        private decimal resultAddition;
        private decimal resultSubstraction;
        private DateTime resultTime;

        public static readonly string TextValue = "ÄËÖÜÁÉÓÚÀÈÒÙÂÊÔÛ";
        /// <summary>
        /// The expected reply is the lowercase form of TextValue, and IsResultTextCorrect compares
        /// with ==, so the match is case-sensitive and exact.
        /// </summary>
        public static readonly string ResultTextValue = "äëöüáéóúàèòùâêôû";
        public static readonly decimal Operand1Value = 999000000000.00M;
        public static readonly decimal Operand2DefaultValue = 1.00M;
        public static readonly TimeSpan MaximumDelta = TimeSpan.FromMinutes(1);
    }
}
