/*
 * Lists supported languages twice, as short codes and as full names, with matching positions from
 * EN/ENGLISH at 0 through NONE at 11 and MAX at 12.
 */
namespace welvalin
{
    using UnityEngine;

    public enum LanguageShortType
    {
        EN,
        ES,
        FR,
        CAT,
        IT,
        DE,
        JP,
        CN,
        RU,
        BR,
        ES_BQ,

        NONE,
        MAX
    }

    public enum LanguageType
    {
        ENGLISH,
        SPANISH,
        FRENCH,
        CATALAN,
        ITALIAN,
        DEUTSCH,
        JAPANESE,
        CHINESE,
        RUSSIAN,
        PORTUGUESEBRAZIL,
        BASQUE,
        NONE,
        MAX,
        /// <summary>
        /// TURKISH comes after MAX at value 13 and has no entry in LanguageShortType.
        /// </summary>
        TURKISH
    }
}
