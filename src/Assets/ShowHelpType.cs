namespace Assets
{
    /// <summary>
    /// The help popups shown once each during a race; GameSettings keeps which were shown.
    /// </summary>
    public enum ShowHelpType
    {
        None,
        BonusLevel,
        Magnet,
        Medipack,
        Methane,
        Mine,
        Nitro,
        Shield
    }
}
