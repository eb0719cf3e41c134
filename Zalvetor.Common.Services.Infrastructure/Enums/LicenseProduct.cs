/*
 * Enumerates licensable products as byte values, with zero meaning none.
 */
namespace Zalvetor.Common.Services.Infrastructure.Enums
{
    public enum LicenseProduct : byte
    {
        None = 0,
        ZalvetorTouch = 1,
        UFEDTouch = 2,
        PhysicalAnalyzer = 3,
        PhoneFilter = 4,
        LinkAnalysis = 5,
        ComputerForensics = 6,
        BasicLanguagePack1 = 9,
        CloudAnalyzer = 10,
        /// <summary>
        /// Declared after value 10 but numbered 8, so declaration order does not follow numeric
        /// value.
        /// </summary>
        PrimumLanguagePack = 8,
        BasicLanguagePack2 = 41,
        Academic = 42,
        CancunUIZalvetorUFED = 43
    }
}
