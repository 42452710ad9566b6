namespace Script.CreatureEditor
{
    /**
 * Type of rotation to be simulated on
 */
    public enum RotationType
    {
        /// <summary>
        /// None is zero, so an unset RotationType reads as None.
        /// </summary>
        None,
        Auto,
        Leg
    }
}
