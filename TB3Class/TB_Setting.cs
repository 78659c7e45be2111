/*
 * Stores and restores this program's settings under HKEY_CURRENT_USER at "Software\\" plus the key
 * given to the constructor, with one subkey per setting. Each subkey holds a single value whose
 * name matches its type: "string", "StringArray", "int" or "Bytes". Typed private write and read
 * overloads do the registry work, and the public Save/Load pairs map each setting to its subkey
 * path. Write failures report localized message ("E", 1) and read failures report ("E", 0), but
 * only when the caller's flag is true; every method returns false on failure instead of throwing.
 */
using System;
using Microsoft.Win32;

namespace TB3_Class {
    public class TB_Setting {
        // 変数の宣言 ==============================
        private TB_Localize tbLocalize;
        /// <summary>
        /// Root name inserted after "Software\\"; each subKey starts with a backslash, so a key of
        /// "K" and subKey "\\Pen\\Size" gives "Software\\K\\Pen\\Size".
        /// </summary>
        private string tbRegistryKey;

        public TB_Setting(string key) {
            tbLocalize = new TB_Localize("3011");
            tbRegistryKey = key;
        }
        ~TB_Setting() {
            tbLocalize.Dispoase();
        }
        /// <summary>
        /// CreateSubKey opens the subkey or creates it along with any missing parents, so a first
        /// save works on an empty registry; any exception becomes false, with message ("E", 1)
        /// shown only when flag is true.
        /// </summary>
        private bool SettingDataRegistryWrite(bool flag, string subKey, string value) {
            try {
                using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\" + tbRegistryKey + subKey)) {
                    registryKey.SetValue("string", value);
                }
            } catch (Exception) {
                if (flag) {
                    tbLocalize.MessageSearch("E", 1, null, false);
                }
                return false;
            }
            return true;
        }
        private bool SettingDataRegistryWrite(bool flag, string subKey, string[] value) {
            try {
                using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\" + tbRegistryKey + subKey)) {
                    registryKey.SetValue("StringArray", value);
                }
            } catch (Exception) {
                if (flag) {
                    tbLocalize.MessageSearch("E", 1, null, false);
                }
                return false;
            }
            return true;
        }
        private bool SettingDataRegistryWrite(bool flag, string subKey, int value) {
            try {
                RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\" + tbRegistryKey + subKey);
                registryKey.SetValue("int", value);
                registryKey.Close();
            } catch (Exception) {
                if (flag) {
                    tbLocalize.MessageSearch("E", 1, null, false);
                }
                return false;
            }
            return true;
        }
        private bool SettingDataRegistryWrite(bool flag, string subKey, byte[] value) {
            try {
                using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\" + tbRegistryKey + subKey)) {
                    registryKey.SetValue("Bytes", value);
                }
            } catch (Exception) {
                if (flag) {
                    tbLocalize.MessageSearch("E", 1, null, false);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Opens read-only; a missing subkey gives null rather than an exception and is reported
        /// like a failure. If the subkey exists but has no "string" value, value becomes null and
        /// the method still returns true.
        /// </summary>
        private bool SettingDataRegistryRead(bool flag, string subKey, ref string value) {
            try {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\" + tbRegistryKey + subKey, false);
                if (registryKey == null) {
                    if (flag) {
                        tbLocalize.MessageSearch("E", 0, null, false);
                    }
                    return false;
                }
                value = (string)registryKey.GetValue("string", null);
                registryKey.Close();
            } catch (Exception) {
                if (flag) {
                    tbLocalize.MessageSearch("E", 0, null, false);
                }
                return false;
            }
            return true;
        }
        private bool SettingDataRegistryRead(bool flag, string subKey, ref string[] value) {
            try {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\" + tbRegistryKey + subKey, false);
                if (registryKey == null) {
                    if (flag) {
                        tbLocalize.MessageSearch("E", 0, null, false);
                    }
                    return false;
                }
                value = (string[])registryKey.GetValue("StringArray", null);
                registryKey.Close();
            } catch (Exception) {
                if (flag) {
                    tbLocalize.MessageSearch("E", 0, null, false);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// A missing "int" value yields the default -1 and a return of true. A value stored with a
        /// different registry type cannot be cast to int, so it throws and ends up as false.
        /// </summary>
        private bool SettingDataRegistryRead(bool flag, string subKey, ref int value) {
            try {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\" + tbRegistryKey + subKey, false);
                if (registryKey == null) {
                    if (flag) {
                        tbLocalize.MessageSearch("E", 0, null, false);
                    }
                    return false;
                }
                value = (int)registryKey.GetValue("int", -1);
                registryKey.Close();
            } catch (Exception) {
                if (flag) {
                    tbLocalize.MessageSearch("E", 0, null, false);
                }
                return false;
            }
            return true;
        }
        private bool SettingDataRegistryRead(bool flag, string subKey, ref byte[] value) {
            try {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\" + tbRegistryKey + subKey, false);
                if (registryKey == null) {
                    if (flag) {
                        tbLocalize.MessageSearch("E", 0, null, false);
                    }
                    return false;
                }
                value = (byte[])registryKey.GetValue("Bytes", null);
                registryKey.Close();
            } catch (Exception) {
                if (flag) {
                    tbLocalize.MessageSearch("E", 0, null, false);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// There is no message here, whatever the flag; the exception, for example when the tree
        /// does not exist, only becomes false.
        /// </summary>
        private bool SettingDataRegistryDelete(string subKey) {
            try {
                Registry.CurrentUser.DeleteSubKeyTree("Software\\" + tbRegistryKey + subKey);
            } catch (Exception) {
                return false;
            }
            return true;
        }

        // ペンの保存設定値を書き込む
        public bool PenSettingSave(bool flag,
                                   byte shapeTypeSelectIndex,
                                   byte penSizeSelectIndex,
                                   byte penColorSelectIndex) {
            // Each index is widened from byte to int so it is stored through the int overload.
            // Writes stop at the first failure, and values already written stay in the registry.
            if (!SettingDataRegistryWrite(flag, "\\Pen\\Shape", (int)shapeTypeSelectIndex)) { return false; }
            if (!SettingDataRegistryWrite(flag, "\\Pen\\Size", (int)penSizeSelectIndex)) { return false; }
            if (!SettingDataRegistryWrite(flag, "\\Pen\\Color", (int)penColorSelectIndex)) { return false; }
            return true;
        }
        // ペンの保存設定値を読み込む
        public bool PenSettingLoad(bool flag,
                                   ref int shapeTypeSelectIndex,
                                   ref int penSizeSelectIndex,
                                   ref int penColorSelectIndex) {
            // Reads stop at the first failure, so references filled by earlier reads keep their
            // new values while later ones keep what the caller passed in.
            if (!SettingDataRegistryRead(flag, "\\Pen\\Shape", ref shapeTypeSelectIndex)) { return false; }
            if (!SettingDataRegistryRead(flag, "\\Pen\\Size", ref penSizeSelectIndex)) { return false; }
            if (!SettingDataRegistryRead(flag, "\\Pen\\Color", ref penColorSelectIndex)) { return false; }
            return true;
        }

        // ブロック記号仮登録の順番を書き込む
        public bool BlockSequentialNumberSave(bool flag, 
                                              int sequentialNumber) {
            // The number is stored unchanged; nothing here checks its range or increments it.
            if (!SettingDataRegistryWrite(flag, "\\Block_SequentialNumber", sequentialNumber)) { return false; }
            return true;
        }
        // ブロック記号仮登録の順番を読み込む
        public bool BlockDataSequentialNumberLoad(bool flag, 
                                                  ref int sequentialNumber) {
            // A subkey that exists without an "int" value leaves sequentialNumber at -1, and the
            // method still returns true.
            if (!SettingDataRegistryRead(flag, "\\Block_SequentialNumber", ref sequentialNumber)) { return false; }
            return true;
        }

        // 格納先フォルダーを保存する
        public bool StorePathNameSave(bool flag, 
                                      string blockDataSavePath, 
                                      string contentsDataSavePath) {
            // Paths are stored as given, with no check that the folders exist; a null path makes
            // SetValue throw, which gives false.
            if (!SettingDataRegistryWrite(flag, "\\StorePath\\Block", blockDataSavePath)) { return false; }
            if (!SettingDataRegistryWrite(flag, "\\StorePath\\Contents", contentsDataSavePath)) { return false; }
            return true;
        }
        // 格納先フォルダーを読み込む
        public bool StorePathNameLoad(bool flag, 
                                      ref string blockDataSavePath, 
                                      ref string contentsDataSavePath) {
            // A subkey with no "string" value sets the path to null and still returns true, so
            // callers should check for null as well as false.
            if (!SettingDataRegistryRead(flag, "\\StorePath\\Block", ref blockDataSavePath)) { return false; }
            if (!SettingDataRegistryRead(flag, "\\StorePath\\Contents", ref contentsDataSavePath)) { return false; }
            return true;
        }

        // 生産性バーの画面レイアウト状態を保存する
        public bool ProductionBarViewLayoutSave(bool flag,
                                                bool horizontalViewLayout,
                                                bool columnViewLayout) {
            // Convert.ToInt32 stores true as 1 and false as 0, so both flags are kept as int
            // values.
            if (!SettingDataRegistryWrite(flag, "\\ProductionBar\\HorizontalViewLayout", Convert.ToInt32(horizontalViewLayout))) { return false; }
            if (!SettingDataRegistryWrite(flag, "\\ProductionBar\\ColumnViewLayout", Convert.ToInt32(columnViewLayout))) { return false; }
            return true;
        }
        // 生産性バーの画面レイアウト状態を復帰する
        public bool ProductionBarViewLayoutLoad(bool flag,
                                                ref bool horizontalViewLayout,
                                                ref bool columnViewLayout) {
            // This starts as -1, and GetValue also returns -1 when the value is missing.
            // Convert.ToBoolean treats any nonzero int as true, so a missing layout value loads as
            // true.
            int value = -1;
            if (!SettingDataRegistryRead(flag, "\\ProductionBar\\HorizontalViewLayout", ref value)) { return false; }
            horizontalViewLayout = Convert.ToBoolean(value);
            // value is reused here; each successful read overwrites it before the conversion, so
            // the first result cannot leak into columnViewLayout.
            if (!SettingDataRegistryRead(flag, "\\ProductionBar\\ColumnViewLayout", ref value)) { return false; }
            columnViewLayout = Convert.ToBoolean(value);
            return true;
        }
        // 生産性バーのカーソル表示ステータスを保存する
        public bool ProductionBarCursorVisibleStatusSave(bool flag, bool visible) {
            if (!SettingDataRegistryWrite(flag, "\\ProductionBar\\CursorVisibleStatus", Convert.ToInt32(visible))) { return false; }
            return true;
        }
        // 生産性バーのカーソル表示ステータスを復帰する
        public bool ProductionBarCursorVisibleStatusLoad(bool flag, ref bool visible) {
            // On a failed read the cursor is forced visible and false is returned, so the caller
            // still gets a usable state. A value of 0 is the only stored case that hides it.
            int value = 1;
            if (!SettingDataRegistryRead(flag, "\\ProductionBar\\CursorVisibleStatus", ref value)) {
                visible = true;
                return false;
            }
            visible = Convert.ToBoolean(value);
            return true;
        }

        // レジストリー情報を初期化する
        public bool TbRegistryAllDelete() {
            // Concatenating null adds nothing to the path, so this deletes "Software\\" plus the
            // root key and every setting beneath it.
            if (!SettingDataRegistryDelete(null)) { return false; }
            return true;
        }
    }
}
