/*
 * Immutable pair of a language code string and Unity's SystemLanguage value.
 */
using UnityEngine;

public class LanguageItem
{
    public readonly string langCode;
    public readonly SystemLanguage systemLanguage;

    public LanguageItem(string langCode, SystemLanguage systemLanguage)
    {
        this.langCode = langCode;
        this.systemLanguage = systemLanguage;
    }
}
