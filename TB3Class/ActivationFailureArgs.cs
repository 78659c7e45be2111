using System;

namespace TB3_Class
{
    /// <summary>
    /// Event data for a failed activation request. All properties are set once in the constructor
    /// and are read-only to callers.
    /// </summary>
    public class ActivationFailureArgs : EventArgs
    {
        /// <summary>
        /// 認証の種類
        /// </summary>
        public ActivationType Type { get; private set; }
        /// <summary>
        /// 限定認証かどうか
        /// </summary>
        public Boolean LimitOver { get; private set; }
        /// <summary>
        /// システムメッセージ
        /// </summary>
        public String SystemMessage { get; private set; }

        /// <summary>
        /// Requestが失敗した場合のイベント情報を取込む
        /// </summary>
        /// <param name="type">認証の種類</param>
        /// <param name="limit">限定認証かどうか</param>
        /// <param name="msg">システムメッセージ</param>
        public ActivationFailureArgs(ActivationType type, Boolean limit, String msg)
        {
            //参数传递      
            Type = type;
            // LimitOver only stores the flag it is given; nothing here derives it from the type or
            // the message.
            LimitOver = limit;
            SystemMessage = msg;
        }

    }
}
