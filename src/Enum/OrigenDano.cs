namespace DORDAVIO.Enum
{
    /// <summary>
    /// Where a reported damage is: the whole sector or one dwelling.
    /// </summary>
    public enum OrigenDano
    {
        SECTOR,
        VIVIENDA
    }
}
