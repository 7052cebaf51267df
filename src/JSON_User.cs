using System.Collections.Generic;

// A user's profile as the game's server answers it (GoogleCloudInterface.GetUserInfo, GameData.UpdateUser).
public class JSON_User
{
    public List<string> favorites;
    public string fullname;
    public int year;
    public string country;
    public string email;
    public string role;
}
