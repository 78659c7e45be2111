/*
 * Turns the license read at startup into the edition code stored in TB_Base, and offers the
 * -release path. Apply uses EditionCodeGet for the code and then switches every main and
 * production function flag on, so the edition code is the only limit. Release reads the license,
 * attaches Success and Failure handlers, then starts the server request, and ReleaseSucceeded
 * deletes the file only for a release result.
 */
using System;
using System.Linq;

using TB3_Class;

namespace TB3_System.Models
{
    /// <summary>
    /// ライセンスファイルからエディションと機能フラグを決める（起動時の確認と -release）。
    /// WPF の型を使わない。
    /// </summary>
    public static class LicenseEdition
    {
        // エディションコード（App.tbBase.editionCode。timeVisibleTimer_Tick が録画中に見る）
        public const int EDITION_TIME_LIMITED = 1;  // 試用ライセンス：残り録画時間を表示
        public const int EDITION_NO_RECORDING = 2;  // ライセンスなし・期限切れ：録画はすぐ停止
        public const int EDITION_FULL = 3;          // 製品ライセンス：録画時間をカウントアップ

        /// <summary>
        /// ライセンスからエディションコードを決める。ファイルがない（null）、期限の日が過ぎた、
        /// 種類が製品・試用のどちらでもないときは、もっとも制限の強い 2。
        /// </summary>
        /// <param name="license">TB_UAM.ReadLicenseFile の結果</param>
        /// <param name="today">今日の日付</param>
        public static int EditionCodeGet(LicenseFactors license, DateTime today)
        {
            // Dates are compared without their time and with a strict less-than, so a limit equal
            // to today still passes, while a limit that fell yesterday gives 2.
            if (license == null || license.Limit.Date < today.Date)
            {
                return EDITION_NO_RECORDING;
            }
            switch (license.Type)
            {
                case LicenseType.Product:
                    return EDITION_FULL;
                case LicenseType.Trial:
                    return EDITION_TIME_LIMITED;
                default:
                    return EDITION_NO_RECORDING;
            }
        }

        /// <summary>
        /// エディションコードと機能フラグを設定する。制限はエディションコードだけで行い
        /// （録画の停止・残り時間）、トップメニューと制作バーの機能はどのエディションでもすべて有効。
        /// </summary>
        public static void Apply(TB_Base tbBase, LicenseFactors license, DateTime today)
        {
            tbBase.editionCode = EditionCodeGet(license, today);
            // Both lists are filled the same way for every edition code.
            for (int i = 0; i < tbBase.mainFunctionFlagList.Length; i++)
            {
                tbBase.mainFunctionFlagList[i] = (int)FunctionFlag.ON_FUNCTION;
            }
            for (int i = 0; i < tbBase.productionModeFunctionFlagList.Length; i++)
            {
                tbBase.productionModeFunctionFlagList[i] = ApplicationDefine.PRODUCTION_FUNCTION_FLAG_ON;
            }
        }

        /// <summary>
        /// 起動引数に解除命令（-release）があるか
        /// </summary>
        public static bool ReleaseRequested(string[] args)
        {
            // Contains from LINQ needs an exact, case-sensitive match of one argument.
            return args != null && args.Contains(UAM_Command.UAM_RELEASE);
        }

        /// <summary>
        /// ライセンスをサーバーで解除し、解除できたときだけライセンスファイルを削除する。
        /// 結果は UI スレッド（呼び出し元の SynchronizationContext）で completed に渡す。
        /// </summary>
        /// <param name="uam">ライセンス管理</param>
        /// <param name="completed">true : 解除してファイルを削除した</param>
        public static void Release(TB_UAM uam, Action<bool> completed)
        {
            LicenseFactors license = uam.ReadLicenseFile();
            if (license == null)
            {
                completed(false);
                return;
            }
            // The handlers are attached before Activation, so an early result still reaches
            // completed.
            uam.Success += (sender, e) => completed(ReleaseSucceeded(uam, e));
            uam.Failure += (sender, e) => completed(false);
            uam.Activation(ActivationType.Release, license.Key);
        }

        /// <summary>
        /// 解除に成功したときの処理：ライセンスファイルを削除する
        /// </summary>
        public static bool ReleaseSucceeded(TB_UAM uam, ActivationSuccessArgs e)
        {
            // A success for any other activation type counts as not released, and the file is
            // kept.
            if (e.Type != ActivationType.Release)
            {
                return false;
            }
            return uam.DeleteLicenseFile();
        }
    }
}
