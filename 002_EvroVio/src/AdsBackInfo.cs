/// <summary>
/// Plain data holder pairing a scene name string with an ads type string.
/// </summary>
public class AdsBackInfo
{
    public string senceName;
    public string adsType;
}
