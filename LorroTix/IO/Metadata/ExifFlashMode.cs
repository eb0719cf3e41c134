/*
 * Gives names to flash-mode tag values as a ushort enum, so a raw numeric tag value can be cast
 * straight to a member of this type.
 */
namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Flash mode.
    /// </summary>
    public enum ExifFlashMode : ushort
    {
        /// <summary>
        /// NoFlash and Fired have no initializer, so they take 0 and 1. The explicit values after
        /// them skip numbers, and a skipped value still casts to this type but matches no named
        /// member.
        /// </summary>
        NoFlash,

        Fired,

        FiredReturnNotDetected = 0x5,

        FiredReturnDetected = 0x7,
        
        OnDidNotFire = 0x8,
        
        OnFired = 0x9,
        
        OnReturnNotDetected = 0xD,

        OnReturnDetected = 0xF,
        
        OffDidNotFire = 0x10,
        
        OffDidNotFireReturnNotDetected = 0x14,
        
        AutoDidNotFire = 0x18,
        
        AutoFired = 0x19,
        
        AutoFiredReturnNotDetected = 0x1D,
        
        AutoFiredReturnDetected = 0x1F,
 
        NoFlashFunction = 0x20,
        
        OffNoFlashFunction = 0x30,
        
        FiredRedEyeReduction = 0x41,
        
        FiredRedEyeReductionReturnNotDetected = 0x45,
        
        FiredRedEyeReductionReturnDetected = 0x47,
        
        OnRedEyeReduction = 0x49,
        
        OnRedEyeReductionReturnNotDetected = 0x4D,
        
        OnRedEyeReductionReturnDetected = 0x4F,
        
        OffRedEyeReduction = 0x50,
        
        AutoDidNotFireRedEyeReduction = 0x58,
        
        AutoFiredRedeyeReduction = 0x59,
        
        AutoFiredRedEyeReductionReturnNotDetected = 0x5D,
        
        AutoFiredRedEyeReductionReturnDetected = 0x5F
    }
}
