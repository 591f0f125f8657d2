/*
 * Abstract source of translated strings: lookup by key, the available language codes, and
 * switching the active language.
 */
using UnityEngine;


public abstract class StringLocalizer
{
    public abstract string Get(string i_Key);

    public abstract string[] GetAllLanguages();
    public abstract void SwitchLanguage(LanguageCode i_Code);
}
