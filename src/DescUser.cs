/*
 * Holds a user's profile and role checks, and keeps part of the profile in PlayerPrefs. Load and
 * Save share the same keys. The password, session, version, login time and campaign are not
 * written by Save, and Load resets the password to empty. Per-level statistics come with a
 * newest-first comparer and a minutes:seconds score formatter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DescUser  {
	public string name;
	public string ID;
	public string mail;
	public string password;
	public string country;
	public int year;
	public int session;
	public string version;
	public DateTime loggedAt;
	public List<string> favorites;
	public USER_ROLE role;

	public Campaign campaign;

	/// <summary>
	/// Year -1 means unset, the same default Load uses when the key is absent.
	/// </summary>
	public DescUser(USER_ROLE userRole) {
		name = string.Empty;
		ID = string.Empty;
		mail = string.Empty;
		password = string.Empty;
		role = userRole;
		country = string.Empty;
		year = -1;
		loggedAt = new DateTime();
		campaign = null;
		favorites = new List<string>();
	}

	public bool IsModerator() {
		// Admins count as moderators too.
		return (role == USER_ROLE.MODERATOR || role == USER_ROLE.ADMIN);
	}

	public bool IsAdmin() {
		return (role == USER_ROLE.ADMIN);
	}

	// Show fields of this class to simply display this user
	public override string ToString ()
	{
		// Values are inserted as they are, and year is quoted like a string.
		string ret = "{";
		ret += "\"ID\":\"" + ID + "\",";
		ret += "\"name\":\"" + name + "\",";
		ret += "\"password\":\"" + password + "\",";
		ret += "\"email\":\"" + mail + "\",";
		ret += "\"country\":\"" + country + "\",";
		ret += "\"year\":\"" + year + "\",";
		ret += "\"role\":\"" + role + "\"";
		ret += "}";
		return ret;
	}

	public void Load() {
		name = PlayerPrefs.GetString ("userName", string.Empty);
		mail = PlayerPrefs.GetString ("mail", string.Empty);
		role = Game.GetUserRole (PlayerPrefs.GetString ("role", string.Empty));
		ID = PlayerPrefs.GetString ("userID", string.Empty);

		password = string.Empty;
		country = PlayerPrefs.GetString ("country", string.Empty);
		year = PlayerPrefs.GetInt ("year", -1);

		// An empty or missing key splits to one empty entry, which the loop skips, so the list
		// ends up empty.
		string[] tabFavorites = PlayerPrefs.GetString ("favorites", string.Empty).Split(';');
		favorites = new List<string> ();
		foreach (string favoriteEntry in tabFavorites) {
			if (string.IsNullOrEmpty (favoriteEntry)) {
				continue;
			}
			favorites.Add (favoriteEntry);
		}
	}

	public void Save() {
		PlayerPrefs.SetString ("userName", name);
		PlayerPrefs.SetString ("userID", ID);
		PlayerPrefs.SetString ("mail", mail);
		PlayerPrefs.SetString ("role", role.ToString ());
		PlayerPrefs.SetString ("country", country);
		PlayerPrefs.SetInt ("year", year);

		string strFavorites = string.Empty;
		// The separator goes only between entries, e.g. ["a","b"] gives "a;b".
		foreach (string fav in favorites) {
			if (strFavorites.Length != 0) {
				strFavorites += ";";
			}
			strFavorites += fav;
		}
		PlayerPrefs.SetString ("favorites", strFavorites);
	}
}

[Serializable]
public class LevelStat {
	public class CompareLevel : IComparer<LevelStat> {
		// test : http://stackoverflow.com/questions/10886254/comparing-two-datetime-instances-for-orders-in-c-sharp
		public int Compare(LevelStat x, LevelStat y) {
			// Arguments are swapped, so sorting puts later updatedAt first.
			return DateTime.Compare(y.updatedAt, x.updatedAt);
		}
	}

	public string parse_id;
	public float score;
	public string userName;
	public string userID;
	public PW_Level.DIFFICULTY vote;
	public float rating;
	public bool like;
	[NonSerialized]
	public PW_Level level;
	public DateTime  		updatedAt;

	public static string GetScoreString(float score) {
		// For 125.678: (int)12567.8 % 100 = 67, seconds 125 % 60 = 5, minutes 125 / 60 = 2, giving
		// "2:05.67".
		int scoreTwoDecimal = (int)(score * 100) % 100;
		int seconds = ((int)score) % 60;
		int minutes = ((int)score) / 60;
		return minutes.ToString() + ":" + seconds.ToString("00") + "." + scoreTwoDecimal.ToString("00");
	}

	public override string ToString ()
	{
		return "levelStat[" + parse_id + "]=" + vote + " (" + userName + ")";
	}
}
