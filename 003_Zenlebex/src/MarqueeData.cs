/// <summary>
/// One marquee entry from the web server; Value holds the Base64 text of its comma-separated
/// parameters, decoded by MarqueeHandle.
/// </summary>
public class MarqueeData
{
    public ulong Mid;
    public int Type;
    public string Value;
}
