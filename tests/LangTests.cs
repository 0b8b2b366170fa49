/*
 * Tests how Statics.Lang picks and stores the language, read from the saved langSetting preference
 * or from LANG. On a first run, Init takes the system language and saves it. A saved choice beats
 * LANG, and an unknown saved string falls back to Chinese. Setting Current writes the preference.
 * Each test calls Game.Start with its own LANG, so it begins with an empty preferences folder.
 */
using UnityEngine;
using Xunit;

// The rules the start screen rests on: Statics.Lang.
public class LangTests
{
    [Fact]
    public void FirstRunPicksTheSystemLanguageAndSavesIt()
    {
        Game.Start("ja_JP.UTF-8");
        Statics.Lang.Init();
        Assert.Equal(Enums.Language.Japanese, Statics.Lang.Current);
        Assert.Equal("Japanese", PlayerPrefs.GetString("langSetting"));
    }

    [Fact]
    public void SavedChoiceWinsOverTheSystemLanguage()
    {
        Game.Start("zh_CN.UTF-8");
        PlayerPrefs.SetString("langSetting", "English");
        Statics.Lang.Init();
        Assert.Equal(Enums.Language.English, Statics.Lang.Current);
    }

    [Fact]
    public void UnknownSavedStringGivesChinese()
    {
        Game.Start("en_US.UTF-8");
        // A fresh process: the language has its zero value before Init.
        typeof(Statics.Lang).GetField("_current", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, default(Enums.Language));
        PlayerPrefs.SetString("langSetting", "Klingon");
        Statics.Lang.Init();
        Assert.Equal(Enums.Language.Chinese, Statics.Lang.Current);
    }

    [Fact]
    public void SettingCurrentSavesIt()
    {
        Game.Start("en_US.UTF-8");
        Statics.Lang.Current = Enums.Language.Japanese;
        // The file is read directly, so this passes only if the choice was written to disk and not
        // just held in memory.
        Assert.Contains("langSetting=Japanese", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
    }
}
