using System;

namespace TB3_Class
{
    /// <summary>
    /// Event data for a successful activation request, carrying the license the request produced
    /// and which kind of request it was.
    /// </summary>
    public class ActivationSuccessArgs : EventArgs
    {
        /// <summary>
        /// ライセンス
        /// </summary>
        public LicenseFactors License { get; private set; }
        /// <summary>
        /// 認証の種類
        /// </summary>
        public ActivationType Type { get; private set; }


        /// <summary>
        /// Requestがうまくいった場合のイベント情報を取込む
        /// </summary>
        /// <param name="license">ライセンス情報</param>
        /// <param name="type">認証の種類</param>
        public ActivationSuccessArgs(LicenseFactors license, ActivationType type)
        {
            //参数传递
            License = license;
            // The license is stored by reference, so later changes to that LicenseFactors object
            // show through this event data.
            Type = type;
        }

    }
}
