namespace NavisworksShipWeight
{
    /// <summary>
    /// Currently has no members.
    /// </summary>
    public class ShipWeightBootstrap
    {
    }
}
