namespace TB3_Class
{
    /// <summary>
    /// ライセンスの種類
    /// </summary>
    public enum LicenseType
    {
        // NONE comes first, so a LicenseFactors whose type was never set reads as no licence.
        NONE, Product, Trial,  
    }
}
