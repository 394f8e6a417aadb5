using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// Type of transmission contracts
    /// </summary>
    public enum ContractType
    {
        /// <summary>
        /// It uses the tool PostFinance E-Finance from PostFinance.
        /// It requires a login transaction.
        /// PostFinance will send a SMS to authenticate the user.
        /// Keep alive transactions are performed to keep the connection live.
        /// The connection timeout is 15 minutes of inactivity.
        /// The internet connection is not closed.
        /// </summary>
        PostFinanceEFinance,
        /// <summary>
        /// It uses the Mobile.ID protocol from Mobiliar.
        /// The software must call a Mobilar’s infrastructure service, 
        /// which asks Mobiliar’s operator to deliver a SMS containing an authentication code.
        /// Only the owner of the operator can terminate the connection.
        /// </summary>
        PostFinanceMobileId,
        /// <summary>
        /// It uses the same technology as PostFinance E-Finance.
        /// </summary>
        EFinance,
        /// <summary>
        /// It uses the EBICS protocol with a dedicated contract ID.
        /// Connection is opened and closed during each transactions.
        /// </summary>
        Ebics,
        /// <summary>
        /// It uses the CLX banking API which is supported by Credit Suisse.
        /// </summary>
        Clx
    }

    /// <summary>
    /// Specify the default format for BVR reference numbers.
    /// </summary>
    public static class DefaultBvrReferenceFormats
    {
        /// <summary>
        /// Positions in a 16-character reference: the bill number is at 1 to 7, the client at 8 to
        /// 14 and the recall group at 15. They are presumably 1-based, since the numbering starts
        /// at 1.
        /// </summary>
        public const int Size16BillPosStart = 1;
        public const int Size16BillPosEnd = 7;
        public const int Size16ClientPosStart = 8;
        public const int Size16ClientPosEnd = 14;
        public const int Size16RecallPos = 15;

        /// <summary>
        /// Positions in a 27-character reference: the bill number is at 7 to 13, the client at 14
        /// to 25 and the recall group at 26. The factory applies these positions when isCustom is
        /// false.
        /// </summary>
        public const int Size27BillPosStart = 7;
        public const int Size27BillPosEnd = 13;
        public const int Size27ClientPosStart = 14;
        public const int Size27ClientPosEnd = 25;
        public const int Size27RecallPos = 26;
    }
}
