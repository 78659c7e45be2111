/*
 * Holds one fixed, read-only command string for releasing a licence.
 */
using System;

namespace TB3_Class
{
    public static class UAM_Command
    {
        /// <summary>
        /// 解除命令 / -release
        /// </summary>
        public static readonly String UAM_RELEASE = "-release";
    }
}
