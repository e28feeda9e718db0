/// <summary>
/// Store product ids; a product's id is its catalogue item's id.
/// </summary>
public static class Keys
{
    public const string IAP_UNLIMITED_ENERGY = "unlimited_energy";
    public const string IAP_NO_ADS = "no_ads";
}
