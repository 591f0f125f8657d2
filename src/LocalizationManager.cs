/*
 * Keeps one persistent localization service that owns a string localizer and the current language
 * code. On Awake it builds the localizer, starts at English and then moves to the device's system
 * language when that language is enabled in the inspector flags. Every language change goes
 * through one property setter, which switches the localizer and then asks each active
 * LocalizedAsset in the scene to refresh itself. Callers read strings by key, load per-language
 * assets from Resources by name, and look up replacement fonts and materials keyed by an original
 * font and the current language.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationManager : Singleton<LocalizationManager>
{
    /// <summary>
    /// Selects which StringLocalizer Awake creates; GoogleDoc is the only value.
    /// </summary>
    public enum LocalizerType
    {
        GoogleDoc,
    }

    /// <summary>
    /// Inspector flags that gate which system languages Awake may adopt; only the seven set to true
    /// here are on by default. They do not limit SetLanguage, which checks the localizer's own
    /// language list instead.
    /// </summary>
    [System.Serializable]
    public class LanguagesUsed
    {
        public bool Afrikaans = false;
        public bool Arabic = false;
        public bool Basque = false;
        public bool Bulgarian = false;
        public bool Catalan = false;
        public bool Chinese = false;
        public bool Czech = false;
        public bool Danish = false;
        public bool Estonian = false;
        public bool Finnish = false;
        public bool Greek = false;
        public bool Hebrew = false;
        public bool Icelandic = false;
        public bool Indonesian = false;
        public bool Japanese = false;
        public bool Korean = false;
        public bool Latvian = false;
        public bool Lithuanian = false;
        public bool Norwegian = false;
        public bool Polish = false;
        public bool Romanian = false;
        public bool Russian = false;
        public bool Slovak = false;
        public bool Slovenian = false;
        public bool Swedish = false;
        public bool Thai = false;
        public bool Turkish = false;
        public bool Ukrainian = false;
        public bool Vietnamese = false;
        public bool Hungarian = false;
        public bool Dutch = true;
        public bool English = true;
        public bool French = true;
        public bool German = true;
        public bool Italian = true;
        public bool Portuguese = true;
        public bool Spanish = true;
    }


    [System.Serializable] //The Old font that is going to bet overwrite is this one
    public class FontOverwrite
    {
        public TextAsset m_Font;
        /// <summary>
        /// Replacement entries for that font, one per language; GetLanguageNewFontInfo takes the
        /// first entry whose code matches the current language.
        /// </summary>
        public List<LanguageFontInfo> m_LanguageFontInfo;
    }


    [System.Serializable]//A font overwrite has a language
    public class LanguageFontInfo
    {
        public LanguageCode m_LanguageCode;
        public TextAsset m_NewFont;
        public Material m_NewMaterial;
    }



    public LocalizerType m_LocalizerType = LocalizerType.GoogleDoc;
    public LanguagesUsed m_LanguagesUsed = new LanguagesUsed();
    /// <summary>
    /// Searched in order by GetLanguageNewFontInfo, so if two entries name the same original font
    /// only the first is used.
    /// </summary>
    public List<FontOverwrite> m_LanguageOverwriteFont;


    /// <summary>
    /// Created in Awake only for the GoogleDoc type; GetString checks it for null.
    /// </summary>
    private StringLocalizer m_StrLoc;
    private LanguageCode m_CurLangCode;


    /// <summary>
    /// The only path that changes the language. The setter switches the localizer before refreshing
    /// assets, so labels that re-read their strings during the refresh already get the new
    /// language's text.
    /// </summary>
    private LanguageCode CurrentLang
    {
        get
        {
            return m_CurLangCode;
        }

        set
        {
            Debug.Log("[ LOCALIZATION ] set to " + value.ToString());
            m_CurLangCode = value;
            m_StrLoc.SwitchLanguage(value);
            UpdateLocalizedAssets();
        }
    }


    /// <summary>
    /// Marks the instance to survive scene loads before running the base singleton setup, then
    /// picks the starting language.
    /// </summary>
    public override void Awake()
    {
        m_DontDestroyOnLoad = true;
        base.Awake();

        if (m_LocalizerType == LocalizerType.GoogleDoc)
            m_StrLoc = new GoogleDocLocalizer();

        // English is the fallback. Each assignment runs the full setter, so a device in French
        // with the French flag on switches twice, to EN and then to FR, refreshing assets each
        // time.
        CurrentLang = LanguageCode.EN;

        // At most one of these checks matches, since the system language has a single value. A
        // language whose flag is false, such as Afrikaans by default, leaves English in place.
        // These checks do not consult the localizer's language list.
        if (Application.systemLanguage == SystemLanguage.Afrikaans && m_LanguagesUsed.Afrikaans) CurrentLang = LanguageCode.AF;
        if (Application.systemLanguage == SystemLanguage.Arabic && m_LanguagesUsed.Arabic) CurrentLang = LanguageCode.AR;
        if (Application.systemLanguage == SystemLanguage.Basque && m_LanguagesUsed.Basque) CurrentLang = LanguageCode.EU;
        if (Application.systemLanguage == SystemLanguage.Bulgarian && m_LanguagesUsed.Bulgarian) CurrentLang = LanguageCode.BG;
        if (Application.systemLanguage == SystemLanguage.Catalan && m_LanguagesUsed.Catalan) CurrentLang = LanguageCode.CA;
        if (Application.systemLanguage == SystemLanguage.Chinese && m_LanguagesUsed.Chinese) CurrentLang = LanguageCode.ZH;
        if (Application.systemLanguage == SystemLanguage.Czech && m_LanguagesUsed.Czech) CurrentLang = LanguageCode.CS;
        if (Application.systemLanguage == SystemLanguage.Danish && m_LanguagesUsed.Danish) CurrentLang = LanguageCode.DA;
        if (Application.systemLanguage == SystemLanguage.Dutch && m_LanguagesUsed.Dutch) CurrentLang = LanguageCode.NL;
        if (Application.systemLanguage == SystemLanguage.English && m_LanguagesUsed.English) CurrentLang = LanguageCode.EN;
        if (Application.systemLanguage == SystemLanguage.Estonian && m_LanguagesUsed.Estonian) CurrentLang = LanguageCode.ET;
        if (Application.systemLanguage == SystemLanguage.Finnish && m_LanguagesUsed.Finnish) CurrentLang = LanguageCode.FI;
        if (Application.systemLanguage == SystemLanguage.French && m_LanguagesUsed.French) CurrentLang = LanguageCode.FR;
        if (Application.systemLanguage == SystemLanguage.German && m_LanguagesUsed.German) CurrentLang = LanguageCode.DE;
        if (Application.systemLanguage == SystemLanguage.Greek && m_LanguagesUsed.Greek) CurrentLang = LanguageCode.EL;
        if (Application.systemLanguage == SystemLanguage.Hebrew && m_LanguagesUsed.Hebrew) CurrentLang = LanguageCode.HE;
        if (Application.systemLanguage == SystemLanguage.Icelandic && m_LanguagesUsed.Icelandic) CurrentLang = LanguageCode.IS;
        if (Application.systemLanguage == SystemLanguage.Indonesian && m_LanguagesUsed.Indonesian) CurrentLang = LanguageCode.ID;
        if (Application.systemLanguage == SystemLanguage.Italian && m_LanguagesUsed.Italian) CurrentLang = LanguageCode.IT;
        if (Application.systemLanguage == SystemLanguage.Japanese && m_LanguagesUsed.Japanese) CurrentLang = LanguageCode.JA;
        if (Application.systemLanguage == SystemLanguage.Korean && m_LanguagesUsed.Korean) CurrentLang = LanguageCode.KO;
        if (Application.systemLanguage == SystemLanguage.Latvian && m_LanguagesUsed.Latvian) CurrentLang = LanguageCode.LV;
        if (Application.systemLanguage == SystemLanguage.Lithuanian && m_LanguagesUsed.Lithuanian) CurrentLang = LanguageCode.LT;
        if (Application.systemLanguage == SystemLanguage.Norwegian && m_LanguagesUsed.Norwegian) CurrentLang = LanguageCode.NO;
        if (Application.systemLanguage == SystemLanguage.Polish && m_LanguagesUsed.Polish) CurrentLang = LanguageCode.PL;
        if (Application.systemLanguage == SystemLanguage.Portuguese && m_LanguagesUsed.Portuguese) CurrentLang = LanguageCode.PT;
        if (Application.systemLanguage == SystemLanguage.Romanian && m_LanguagesUsed.Romanian) CurrentLang = LanguageCode.RO;
        if (Application.systemLanguage == SystemLanguage.Russian && m_LanguagesUsed.Russian) CurrentLang = LanguageCode.RU;
        if (Application.systemLanguage == SystemLanguage.Slovak && m_LanguagesUsed.Slovak) CurrentLang = LanguageCode.SK;
        if (Application.systemLanguage == SystemLanguage.Slovenian && m_LanguagesUsed.Slovenian) CurrentLang = LanguageCode.SL;
        if (Application.systemLanguage == SystemLanguage.Spanish && m_LanguagesUsed.Spanish) CurrentLang = LanguageCode.ES;
        if (Application.systemLanguage == SystemLanguage.Swedish && m_LanguagesUsed.Swedish) CurrentLang = LanguageCode.SV;
        if (Application.systemLanguage == SystemLanguage.Thai && m_LanguagesUsed.Thai) CurrentLang = LanguageCode.TH;
        if (Application.systemLanguage == SystemLanguage.Turkish && m_LanguagesUsed.Turkish) CurrentLang = LanguageCode.TR;
        if (Application.systemLanguage == SystemLanguage.Ukrainian && m_LanguagesUsed.Ukrainian) CurrentLang = LanguageCode.UK;
        if (Application.systemLanguage == SystemLanguage.Vietnamese && m_LanguagesUsed.Vietnamese) CurrentLang = LanguageCode.VI;
        if (Application.systemLanguage == SystemLanguage.Hungarian && m_LanguagesUsed.Hungarian) CurrentLang = LanguageCode.HU;
    }

    /// <summary>
    /// Maps a code string to the enum by exact name after uppercasing, so "fr" becomes
    /// LanguageCode.FR. A string that is not an enum name returns the current language, so the
    /// caller reapplies the language already in use.
    /// </summary>
    private LanguageCode GetLanguageEnum(string i_LangCode)
    {
        i_LangCode = i_LangCode.ToUpper();

        if (System.Enum.IsDefined(typeof(LanguageCode), i_LangCode))
            return (LanguageCode)System.Enum.Parse(typeof(LanguageCode), i_LangCode);

        return CurrentLang;
    }

    /// <summary>
    /// Linear, case-sensitive comparison against the localizer's list; for the enum overload of
    /// SetLanguage to succeed, the list must use the same spelling as the enum names.
    /// </summary>
    private bool FindLang(string i_LangToFind)
    {
        string[] theStrings = m_StrLoc.GetAllLanguages();

        foreach (string s in theStrings)
        {
            if (s == i_LangToFind)
                return true;
        }

        return false;
    }
    
    /// <summary>
    /// FindObjectsOfType returns only active objects, so an inactive LocalizedAsset is not updated
    /// by a language change.
    /// </summary>
    private void UpdateLocalizedAssets()
    {
        LocalizedAsset[] localizedObjects = (LocalizedAsset[])GameObject.FindObjectsOfType(typeof(LocalizedAsset));

        foreach(LocalizedAsset localizedObj in localizedObjects)
        {
            localizedObj.LocalizeAsset();
        }
    }
    

    public string[] GetAllLanguages()
    {
        return m_StrLoc.GetAllLanguages();
    }

    public LanguageCode GetLanguage()
    {
        return CurrentLang;
    }

    /// <summary>
    /// Uppercases the input, so any casing of a listed code works. Returns false and keeps the
    /// current language when the code is not in the localizer's list; a listed code that is not an
    /// enum name still returns true but leaves the language unchanged.
    /// </summary>
    public bool SetLanguage(string i_Lang)
    {
        i_Lang = i_Lang.ToUpperInvariant();

        if (FindLang(i_Lang))
        {
            CurrentLang = GetLanguageEnum(i_Lang);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Matches the enum's name against the localizer's list and returns false without switching
    /// when it is absent.
    /// </summary>
    public bool SetLanguage(LanguageCode i_Lang)
    {
        if (FindLang(i_Lang.ToString()))
        {
            CurrentLang = i_Lang;
            return true;
        }
        else
        {
            return false;
        }
    }

    public string GetString(string i_Key)
    {
        // Without a localizer there is nothing to look up, so an empty string is returned rather
        // than the key.
        if (m_StrLoc == null)
            return string.Empty;    
 
        return m_StrLoc.Get(i_Key);        
    }

    public Object GetAsset(string i_Name)
    {
        // The path uses the enum name of the current language: with FR and "Logo" this loads
        // "Languages/Assets/FR/Logo". Resources.Load gives null when nothing exists there, and
        // LocalizedAsset then keeps its current texture.
        return Resources.Load("Languages/" + "Assets" + "/"  + CurrentLang + "/" + i_Name);
    }
    

    public LanguageFontInfo GetLanguageNewFontInfo(TextAsset i_Font)
    {        
        // Takes the first overwrite whose original font is i_Font; null is returned when none
        // matches or it has no entry list.
        FontOverwrite NewFont = m_LanguageOverwriteFont.Find(delegate(FontOverwrite FontOverwrite) { return FontOverwrite.m_Font == i_Font; });

        if (NewFont == null || NewFont.m_LanguageFontInfo == null)
            return null;

        // Picks the entry for the current language, or null when that language has no replacement.
        return NewFont.m_LanguageFontInfo.Find(delegate(LanguageFontInfo LanguageFont) { return LanguageFont.m_LanguageCode == CurrentLang; });
    }
    
}
