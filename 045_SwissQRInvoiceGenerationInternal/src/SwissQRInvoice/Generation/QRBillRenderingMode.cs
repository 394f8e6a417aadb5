namespace SwissQRInvoice.Generation
{
    /// <summary>
    /// Full: the bill with a top margin; Pdf: also cut lines and scissors; Display: framed, no
    /// margin, anti-aliased; None: a blank image of the bill's size.
    /// </summary>
    public enum QRBillRenderingMode
    {
        Full,
        Pdf,
        Display,
        None,
    }
}
