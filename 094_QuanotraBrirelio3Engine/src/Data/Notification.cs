/*
 * Immutable message with a quality level, a code and a description. The same type fills the
 * information, warning and error lists; the class that holds a list decides which kind it is, not
 * a field here.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	public class Notification
	{
		public Notification(QualityLevel level, string code, string description)
		{
			this.level = level;
			this.code = code;
			this.description = description;
		}

		public QualityLevel Level
		{
			get
			{
				return this.level;
			}
		}

		public string Code
		{
			get
			{
				return this.code;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
		}

		private readonly QualityLevel level;
		private readonly string code;
		private readonly string description;
	}
}
