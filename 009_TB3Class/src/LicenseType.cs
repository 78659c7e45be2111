namespace TB3_Class
{
    /// <summary>
    /// ライセンスの種類
    /// </summary>
    public enum LicenseType
    {
        Product, Trial,  
    }
}
