/// <summary>
/// The user's name and e-mail as the sign-in service's JSON answer gives them.
/// </summary>
public class FBNameData
{
    public string name;
    public string email;
}
