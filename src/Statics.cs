/*
 * Holds the app's shared constants and its language setting. Lang keeps the current language in
 * memory and in PlayerPrefs under one key. Init loads a stored name, or on first run picks Chinese
 * or Japanese when the system language name starts with that word and English otherwise, then
 * saves it. Setting Current writes both the memory and the stored value. The other nested classes
 * hold animation and trigger names, form fields, response keys, popup option texts, scene names,
 * tags and service addresses.
 */
using UnityEngine;

public static class Statics
{
    public static class Lang
    {
        /// <summary>
        /// PlayerPrefs key, and the three names stored under it.
        /// </summary>
        private const string _LangSetting = "langSetting";
        private const string _Chinese = "Chinese";
        private const string _English = "English";
        private const string _Japanese = "Japanese";

        /// <summary>
        /// Holds the enum's default value until Init or the setter assigns it.
        /// </summary>
        private static Enums.Language _current;

        public static void Init()
        {
            if (PlayerPrefs.HasKey(_LangSetting))
            {
                string langSetting = PlayerPrefs.GetString(_LangSetting);
                // A stored value matching none of the three names leaves _current unchanged.
                switch (langSetting)
                {
                    case _Chinese:
                        _current = Enums.Language.Chinese;
                        break;
                    case _English:
                        _current = Enums.Language.English;
                        break;
                    case _Japanese:
                        _current = Enums.Language.Japanese;
                        break;
                }
            }
            else
            {
                string systemLang = Application.systemLanguage.ToString();
                // StartsWith covers each Chinese member of SystemLanguage, such as
                // ChineseSimplified and ChineseTraditional.
                if (systemLang.StartsWith(_Chinese))
                {
                    _current = Enums.Language.Chinese;
                    PlayerPrefs.SetString(_LangSetting, _Chinese);
                }
                else if (systemLang.StartsWith(_Japanese))
                {
                    _current = Enums.Language.Japanese;
                    PlayerPrefs.SetString(_LangSetting, _Japanese);
                }
                else
                {
                    _current = Enums.Language.English;
                    PlayerPrefs.SetString(_LangSetting, _English);
                }
                PlayerPrefs.Save();
            }
        }

        public static Enums.Language Current
        {
            get { return _current; }
            // PlayerPrefs.Save runs even when the value matches no case.
            set
            {
                switch (value)
                {
                    case Enums.Language.Chinese:
                        PlayerPrefs.SetString(_LangSetting, _Chinese);
                        _current = Enums.Language.Chinese;
                        break;
                    case Enums.Language.English:
                        PlayerPrefs.SetString(_LangSetting, _English);
                        _current = Enums.Language.English;
                        break;
                    case Enums.Language.Japanese:
                        PlayerPrefs.SetString(_LangSetting, _Japanese);
                        _current = Enums.Language.Japanese;
                        break;
                }
                PlayerPrefs.Save();
            }
        }
    }

    public static class AnimClipName
    {
        public const string Walk = "Walk";
        public const string Run = "Run";
        public const string Bite = "Bite";
        public const string Die = "Die";
        public const string Idle = "Idle";
        public const string None = "None";
    }
    public static class Config
    {
        public const string Version = "1.5";
        public const string ReceiverEmail = "feedback@mail.example";
    }
    public static class Error
    {
        /// <summary>
        /// PlayMenuPanel treats a GameManager.Version equal to this as not yet fetched and retries
        /// the fetch.
        /// </summary>
        public const string Net = "NetError";
    }
    public static class FormField
    {
        /// <summary>
        /// Field names posted by the contact form's send coroutine.
        /// </summary>
        public const string Receiver = "receiver";
        public const string Tel = "tel";
        public const string Content = "content";
    }
    public static class Key
    {
        public const string ErrCode = "err_code";
        public const string Version = "version";
    }
    /// <summary>
    /// These must match the popup list's option text exactly, spacing included. The language
    /// confirm handler switches on that text, and the cancel handler writes it back.
    /// </summary>
    public static class LangOptionValue
    {
        public const string English = "English";
        public const string Chinese = "中   文";
        public const string Japanese = "日 本 語";
    }
    public static class Scene
    {
        /// <summary>
        /// Play is the scene StartMenuController loads in the background.
        /// </summary>
        public const string Start = "001_StartScene";
        public const string Play = "002_PlayScene";
    }
    public static class Tag
    {
        public const string Dragon = "Dragon";
        public const string BarButton = "BarButton";
    }
    public static class Trigger
    {
        public const string Walk = "Walk";
        public const string Run = "Run";
        public const string Bite = "Bite";
        public const string Die = "Die";
        public const string Idle = "Idle";
        public const string Active = "Active";
        public const string Frozen = "Frozen";
    }
    public static class URL
    {
        public const string Download = "http://dino.pridatia.example/";
        public const string Help = "http://dino.pridatia.example/guide";

        public const string Email = "http://www.brinoren.example/MobileGame/index.php/WanmeiDino/Utils/sendEmail";
        public const string GetVersion = "http://www.brinoren.example/MobileGame/index.php/WanmeiDino/Utils/getVersion?platform=android";

        public const string Privacy = "http://dino.pridatia.example/privacy";
    }
}
