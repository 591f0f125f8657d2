/// <summary>
/// Two-letter language codes; the names are the localizer's column names.
/// </summary>
public enum LanguageCode
{
    AF, AR, BG, CA, CS, DA, DE, EL, EN, ES, ET, EU, FI, FR, HE, HU, ID, IS, IT, JA, KO, LT, LV, NL,
    NO, PL, PT, RO, RU, SK, SL, SV, TH, TR, UK, VI, ZH
}
