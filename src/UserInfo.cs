/// <summary>
/// Empty class; ApplicationModel serializes its static instance to preferences as JSON.
/// </summary>
public class UserInfo
{
    public UserInfo()
    {
    }
}
