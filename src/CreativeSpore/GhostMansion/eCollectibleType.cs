namespace CreativeSpore.GhostMansion
{
    /// <summary>
    /// Kinds of collectible. The names are also the keys of the player's parameters, e.g. "Bomb"
    /// holds the number of bombs.
    /// </summary>
    public enum eCollectibleType
    {
        Heart,
        HealthVial,
        ManaVial,
        ManaCauldron,
        Bomb,
        Coins,
        BlueKey,
        RedBook,
        BlueBook,
        GreenBook,
        GreyBook
    }
}
