using System;

namespace TB3_Class
{
    /// <summary>
    /// One license record: key, expiry date, product or trial type, and seat count. Fields are
    /// public and mutable, with no validation.
    /// </summary>
    public class LicenseFactors
    {
        /// <summary>
        /// License Key
        /// </summary>
        public String Key;
        /// <summary>
        /// Expiration
        /// </summary>
        public DateTime Limit;
        /// <summary>
        /// Licence Type
        /// </summary>
        public LicenseType Type;
        /// <summary>
        /// Number
        /// </summary>
        public Int32 Number;

        /// <summary>
        /// 1台かどうかを判断する
        /// </summary>
        /// <returns>単体ライセンスの場合はTrue</returns>
        public Boolean IsSingle()
        {
            // A license counts as single only when Number equals LICENCE_SINGLE (2); a value of 1
            // or 0 returns false.
            return this.Number == UAM_Comon.LICENCE_SINGLE;
        }
        
        /// <summary>
        /// ToString yields only the key, so a null Key gives null here.
        /// </summary>
        public override String ToString()
        {
            return this.Key;
        }
    }
}
