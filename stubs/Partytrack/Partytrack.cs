// Stand-in for the Partytrack ad-tracking SDK: calls are accepted and nothing is sent.
public class Partytrack
{
    public static void start(int appId, string appKey)
    {
    }

    public static void sendPayment(string itemName, int itemNum, string currency, double price)
    {
    }
}
