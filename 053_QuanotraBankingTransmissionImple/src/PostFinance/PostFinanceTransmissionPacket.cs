/*
 * Carries one transmitted file together with its file id and a progression value, all set in the
 * constructor and read-only afterwards.
 */
using Quanotra.Banking.Transmission.Communication;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
	internal class PostFinanceTransmissionPacket : ITransmissionPacket
	{
		public PostFinanceTransmissionPacket(string fileId, Base.Utils.IFile file, double progression)
		{
			FileId = fileId;
			this.File = file;
			Progression = progression;
		}


		public string FileId { get; }

		public Base.Utils.IFile File { get; }

		public double Progression { get; }
	}
}
