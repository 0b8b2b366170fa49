/*
 * On enable, ticks the Chinese or English toggle to match the stored current language. For
 * Japanese, neither toggle is changed.
 */
using UnityEngine;

public class SettingConfirmWindow : ConfirmWindow
{
    public UIToggle ChineseToggle;
    public UIToggle EnglishToggle;

    public void OnEnable()
    {
        base.OnEnable();

        switch (Statics.Lang.Current)
        {
            case Enums.Language.Chinese:
                ChineseToggle.value = true;
                break;
            case Enums.Language.English:
                EnglishToggle.value = true;
                break;
        }
    }
}
