namespace TB3_Class
{
    /// <summary>
    /// 認証の種類
    /// </summary>
    public enum ActivationType
    {
        /// <summary>
        /// Register, Confirm and Release line up with URL_REGISTER, URL_CONFIRM and URL_RELEASE.
        /// </summary>
        Register, Confirm, Release, 
    }
}
