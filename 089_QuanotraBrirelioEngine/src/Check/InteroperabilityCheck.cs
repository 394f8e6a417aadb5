/*
 * Runs one interoperability round trip. The constructor fixes an accented uppercase text, a large
 * first operand and a chosen second operand. ExecuteCheck sends these with the local time over a
 * secured web service and copies the reply's flags, text, sum, difference and server time into
 * fields. The Is…Correct properties compare those fields with values computed from the same
 * inputs, and IsSuccess needs all of them to pass, so results only mean something after
 * ExecuteCheck has run.
 */
using Quanotra;
using Quanotra.Brirelio.Model;
using System;
using System.Xml.Linq;


namespace Quanotra.Brirelio.Engine.Check
{


	public sealed class InteroperabilityCheck : AbstractCheck
	{


		//	The V4.1 API has a new "CheckInteroperability" function which allows
		//	us to run some tests with the UTF-8 encoding.
		//	(http://www.brirelio.ch/dsm41/#general-interoperability)
		//
		//	Those tests send a string with significative accents:
		//
		//	ÄËÖÜÁÉÓÚÀÈÒÙÂÊÔÛ
		//
		//	and check that the server send back:
		//
		//	äëöüáéóúàèòùâêôû


		public static readonly decimal Operand1Value = 999000000000.00m;
		public static readonly decimal Operand2DefaultValue = 1.00m;
		

		/// <summary>
		/// Uses 1.00 as the second operand, so a passing server returns 999000000001.00 and
		/// 998999999999.00.
		/// </summary>
		public InteroperabilityCheck(IBrirelioEngine engine)
			: this(engine, InteroperabilityCheck.Operand2DefaultValue)
		{ }

		public InteroperabilityCheck(IBrirelioEngine engine, decimal operand2)
			: base(engine)
		{
			this.text = InteroperabilityCheck.TextValue;
			this.operand1 = InteroperabilityCheck.Operand1Value;
			this.operand2 = DecimalExtensions.Ensure2Decimals (operand2);
		}


		/// <summary>
		/// Accepts values strictly between -10^12 and 10^12 with at most two decimals; the
		/// constructors here do not call it, so callers check before passing an operand.
		/// </summary>
		public static bool IsValidSecondOperand(decimal secondOperand)
		{
			bool isBigger = secondOperand > -1000000000000m;
			bool isSmaller = secondOperand < 1000000000000m;
			// Rounding to two places changes any value with a third decimal, e.g. 1.005 rounds to
			// 1.00, which differs, so it fails.
			bool hasOnly2DigitsAfterComa = decimal.Round(secondOperand, 2) == secondOperand;

			return isBigger && isSmaller && hasOnly2DigitsAfterComa;
		}


		public const string TextValue = "ÄËÖÜÁÉÓÚÀÈÒÙÂÊÔÛ";
		public const string ResultTextValue = "äëöüáéóúàèòùâêôû";


		private readonly string text;
		private readonly decimal operand1;
		private readonly decimal operand2;
		private System.DateTime time;

		private bool isTextCorrect;
		private bool isOperand1Correct;

		private string resultText;
		private decimal resultAddition;
		private decimal resultSubstraction;
		private System.DateTime resultTime;


		public override bool					IsSuccess
		{
			get
			{
				return this.IsFinished && !this.ErrorOccured
					&& this.IsTextCorrect && this.IsOperand1Correct
					&& this.IsResultTextCorrect && this.IsResultAdditionCorrect && this.IsResultSubstractionCorrect
					&& this.IsResultTimeCorrect;
			}
		}


		public string							Text
		{
			get { return this.text; }
		}


		public decimal							Operand1
		{
			get { return this.operand1; }
		}


		public decimal							Operand2
		{
			get { return this.operand2; }
		}


		public override System.DateTime			Time
		{
			get { return this.time; }
		}


		public override System.DateTime			ResultTime
		{
			get { return this.resultTime; }
		}


		public bool								IsTextCorrect
		{
			get { return this.isTextCorrect; }
		}


		public bool								IsOperand1Correct
		{
			get { return this.isOperand1Correct; }
		}


		public string							ResultText
		{
			get { return this.resultText; }
		}


		public decimal							ResultAddition
		{
			get { return this.resultAddition; }
		}


		public decimal							ResultSubstraction
		{
			get { return this.resultSubstraction; }
		}




		public bool								IsResultTextCorrect
		{
			get { return this.ResultText == InteroperabilityCheck.ResultTextValue; }
		}


		public bool								IsResultAdditionCorrect
		{
			get
			{
				// Decimal equality ignores trailing zeros, so 999000000001.0 from the server
				// matches 999000000001.00.
				decimal correctValue = this.Operand1 + this.Operand2;
				return this.ResultAddition == correctValue;
			}
		}


		public bool								IsResultSubstractionCorrect
		{
			get
			{
				decimal correctValue = this.Operand1 - this.Operand2;
				return this.ResultSubstraction == correctValue;
			}
		}


		public bool								IsResultTimeCorrect
		{
			get
			{
				// Duration makes the gap absolute, so a server clock ahead or behind by the same
				// amount is treated alike.
				System.TimeSpan tolerance = (this.Time - this.ResultTime).Duration();
				return tolerance <= AbstractCheck.MaximumTimeGap;
			}
		}


		protected override void					ExecuteCheck()
		{
			IBrirelioWebService service = this.Engine.BuildSecuredWebService ();

			// The time is captured just before the request is built; IsResultTimeCorrect measures
			// the server's time against it.
			this.time = System.DateTime.Now;
			this.Request = new CheckInteroperability(this.Engine.Version, this.text, this.operand1, this.operand2, this.time, this.Engine.MonitoringId);
			XDocument responseDocument = this.Request.GetResponseDocument(service);

			var response = new CheckInteroperabilityResponse(responseDocument);
			// These two flags are the server's own verdicts on the sent text and first operand,
			// not local comparisons; if GetResponseDocument throws, none of these fields is set.
			this.isTextCorrect = response.UmlautStringIsCorrect;
			this.isOperand1Correct = response.FirstOperandIsCorrect;
			this.resultText = response.UmlautString;
			this.resultAddition = response.AdditionResult;
			this.resultSubstraction = response.SubtractionResult;
			this.resultTime = response.SystemDateTime;

			this.Response = response;
		}
	}
}
