/*
 * Gives the partial Settings class an explicit public parameterless constructor.
 */
namespace OutlookContactsParser.Properties {
    internal sealed partial class Settings {
        
        public Settings() {
        }
    }
}
