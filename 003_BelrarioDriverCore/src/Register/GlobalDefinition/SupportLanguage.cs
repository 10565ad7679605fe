namespace Belrario.Driver.Core.Register.GlobalDefinition
{
    /// <summary>
    /// The languages the program offers, as culture names; the first is the one chosen when none is set.
    /// </summary>
    public static class SupportLanguage
    {
        public static readonly string[] Items = { "en", "de", "es", "fr", "hu", "ja", "nl", "pl", "pt" };
    }
}
