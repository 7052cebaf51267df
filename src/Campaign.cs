/*
 * Restores campaign progress from a stage code such as S03E12 saved under the "campaign"
 * preference, then deletes the key so the restore runs once; static helpers parse a code into
 * season and episode.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class Campaign {
	
	public Campaign() {
		if (PlayerPrefs.HasKey("campaign")) {
			string stage = PlayerPrefs.GetString("campaign", string.Empty);
			int season = 1;
			int episode = 1; 
			// A valid code sets progress and grants 10 diamonds; an invalid code leaves progress
			// unchanged.
			if (GetSeasonEpisode(stage, out season, out episode)) {
				GameFlowService.instance.SetProgress(season, episode);
				GameFlowService.instance.AddDiamonds(10, "debug");
			}
			// Deleted whether or not parsing succeeded.
			PlayerPrefs.DeleteKey("campaign");
		}
	}

	public static bool IsValidStage(string stage)  {
		Regex r = new Regex(@"S[0-9][0-9]E[0-9][0-9]");
		Match m = r.Match(stage);
		return m.Success;
	}
	
	/// <summary>
	/// Offsets 1 and 4 read the two-digit fields, so "S03E12" gives season 3, episode 12; null or
	/// non-matching input yields 0 and 0.
	/// </summary>
	public static bool GetSeasonEpisode(string stage, out int season, out int episode) {
		if (stage != null && IsValidStage(stage)) {
			season = Int32.Parse(stage.Substring(1, 2));
			episode = Int32.Parse(stage.Substring(4, 2));
			return true;
		}
		season = 0;
		episode = 0;
		return false;
	}

	public static int GetSeason(string stage) {
		if (stage != null && IsValidStage(stage)) {
			return Int32.Parse(stage.Substring(1, 2));
		}
		return 0;
	}

	public static int GetEpisode(string stage) {
		if (stage != null && IsValidStage(stage)) {
			return Int32.Parse(stage.Substring(4, 2));
		}
		return 0;
	}
	
}
