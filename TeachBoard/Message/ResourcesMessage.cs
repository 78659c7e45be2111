using System.Globalization;

namespace TeachBoard.Message
{
    /// <summary>static class for more detailed messages than exception which are registered on resource file.</summary>
    internal static class ResourcesMessage
    {
        /// <summary>Deliver message which is corresponding to CurrentCuture setted from Resources file</summary>
        /// <param name="type">Prefix of Resource file.</param>
        /// <param name="num">(optional) number of Resource file.</param>
        public static string MultilingualMessage(string type, int num = -1)
        {
            // Setting culture message. You must add language under "_" if you want more language supported
            string name;
            // Only an exact tr-TR culture picks Turkish; all other cultures, including neutral
            // "tr", get English. Type "Err" with num 3 gives key "Err03_tr". D2 only sets a
            // minimum width, so 123 gives "Err123_tr".
            if (CultureInfo.CurrentCulture.Equals(CultureInfo.GetCultureInfo("tr-TR"))) // Turkish version
                name = (num >= 0) ? string.Format("{0}{1:D2}_tr", type, num) : type + "_tr";
            else
                name = (num >= 0) ? string.Format("{0}{1:D2}_en", type, num) : type + "_en"; // Put as English version as dafault

            // return messsage
            return TeachBoard.Properties.Resources.ResourceManager.GetString(name);
        }
    }
}
