using System;

/// <summary>
/// One whisper from the chat server. Like ChatData, the setters decode the nicknames and the text
/// from Base64 UTF-8 as the JSON mapper fills them.
/// </summary>
public class ChatSecretData
{
    public ulong Mid;
    public ulong FromID;
    public ulong ToID;
    public int Type;
    private string _fromNickName;
    private string _toNickName;
    private string _vv;

    public ChatSecretData() {}

    public string FromNickName
    {
        get { return _fromNickName; }
        set { _fromNickName = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value)); }
    }

    public string ToNickName
    {
        get { return _toNickName; }
        set { _toNickName = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value)); }
    }

    public string Value
    {
        get { return _vv; }
        set { _vv = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value)); }
    }
}
