namespace SmartLocalization
{
    /// <summary>
    /// Types of LocalizedObject asset bundles that can be created.
    /// </summary>
    public enum LocalizedObjectType
    {
        /// <summary>
        /// Values follow declaration order, so inserting a member renumbers every later one.
        /// </summary>
        STRING,
        GAME_OBJECT,
        AUDIO,
        TEXTURE,
        TEXT_ASSET,
        FONT,
        INVALID,
    }
}
