/// <summary>
/// Serializable plain value holding a user's name, ID, country and year.
/// </summary>
[System.Serializable]
public struct PW_SimpleUser
{
	public string name;
	public string ID;
	public string country;
	public int year;
}
