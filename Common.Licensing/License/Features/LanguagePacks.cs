using System;

namespace Common.Licensing.License.Features
{
    /// <summary>
    /// Languages of the first basic language pack; names match the ENUM_BasicLanguagePack1_ keys.
    /// </summary>
    [Flags]
    public enum BasicLanguagePack1
    {
        Chinese_simplified = 1,
        Chinese_traditional = 2,
        Dutch = 4,
        English = 8,
        French = 16,
        German = 32,
        Hebrew = 64,
        Italian = 128
    }

    /// <summary>
    /// Languages of the second basic language pack; names match the ENUM_BasicLanguagePack2_ keys.
    /// </summary>
    [Flags]
    public enum BasicLanguagePack2
    {
        Korean = 1,
        Polish = 2,
        Portuguese = 4,
        Russian = 8,
        Spanish = 16,
        Ukrainian = 32
    }

    /// <summary>
    /// Languages of the premium language pack.
    /// </summary>
    [Flags]
    public enum PrimumLanguagePack
    {
        Japanese = 1
    }
}
