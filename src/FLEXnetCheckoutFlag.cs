namespace Agilent.B1500.License
{
    /// <summary>
    /// TestOnly checks that a licence could be checked out without holding it; Borrow holds it
    /// until it is checked in.
    /// </summary>
    internal enum FLEXnetCheckoutFlag
    {
        TestOnly = FLEXnetWrapper.LM_CO_LOCALTEST,
        Borrow = FLEXnetWrapper.LM_CO_NOWAIT
    }
}
