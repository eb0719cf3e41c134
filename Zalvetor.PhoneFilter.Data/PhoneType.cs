namespace Zalvetor.PhoneFilter.Data
{
    /// <summary>
    /// None is zero, so it is the default of an unset field; later members take 1 to 7 in order, so
    /// reordering changes their stored numbers.
    /// </summary>
    public enum PhoneType
    {
        /// <summary>
        /// No type to be found
        /// </summary>
        None = 0,

        /// <summary>
        /// No type chosen, so phones of every type; the same value as None
        /// </summary>
        All = None,

        /// <summary>
        /// device has no keyboard nor screens folding
        /// </summary>
        CandyBar,

        /// <summary>
        /// device has one screen that folds on to the other screen
        /// </summary>
        Clamshell,

        /// <summary>
        /// device has one wide screen and one narrow screen where the wide screen folds over the narrow screen
        /// </summary>
        SideClamshell,

        /// <summary>
        /// device has one screen and one keyboard where the screen slides up from the widest side of the phone
        /// </summary>
        SideSlider,   

        /// <summary>
        /// device has one screen and one keyboard where the screen slides horizontal from the bottom edge of the phone
        /// </summary>           
        Slider, 
      
        Swivel,

        /// <summary>
        /// device has one large screen
        /// </summary>
        Tablet,    
    }
}
