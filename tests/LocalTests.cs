/*
 * Writes an English and a French strings file into a res folder beside the session's data and
 * points Runtime.ResourcesPath there. It then sets the system language to French, calls
 * Local.Init, and checks through Local.Get how lines are parsed and which language wins. The
 * French file is read over the English one, so keys missing or empty in French keep their English
 * text. Init also retranslates a UI text whose content is a key.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Localisation: Local's file format, read through Local.Init/Get from resource files written in a temporary resources folder.
public class LocalTests
{
	[Fact]
	public void SystemLanguageLoadsOverEnglishAndTextsThatAreKeysAreTranslated()
	{
		using GameSession g = new GameSession();
		g.Start();
		string res = Path.Combine(Path.GetDirectoryName(g.Data), "res");
		Directory.CreateDirectory(res);
		// The English lines cover a comment line, a value holding '=', <br> and an escaped \n as
		// line breaks, a quoted value over three lines, a line without '=' and %s placeholders.
		File.WriteAllText(Path.Combine(res, "strings_English.txt"), string.Join("\n",
			"# LcComment=not a value",
			"LcHello=Hello",
			"LcEq=a=b=c",
			"LcLines=one<br>two\\nthree",
			"\"LcMulti=first",
			"second",
			"third\"",
			"LcAfter=after",
			"LcOnlyEnglish=English only",
			"LcNoEquals",
			"LcFill=%s and %s"));
		File.WriteAllText(Path.Combine(res, "strings_French.txt"), "LcHello=Bonjour\nLcOnlyEnglish=\nLcFill=%s et %s\n");
		Runtime.ResourcesPath = res;
		Application.systemLanguage = SystemLanguage.French;
		StateMainMenu menu = (StateMainMenu)g.State;
		menu.text_ChooseYourName.text = "LcHello";

		Local.Init();

		Assert.Equal("Bonjour", menu.text_ChooseYourName.text);
		Assert.Equal("# LcComment", Local.Get("# LcComment"));
		Assert.Equal("a=b=c", Local.Get("LcEq"));
		Assert.Equal("one\ntwo\nthree", Local.Get("LcLines"));
		Assert.Equal("first\nsecond\nthird", Local.Get("LcMulti"));
		Assert.Equal("after", Local.Get("LcAfter"));
		Assert.Equal("English only", Local.Get("LcOnlyEnglish"));
		Assert.Equal("LcNoEquals", Local.Get("LcNoEquals"));
		// A single argument fills every %s, so both placeholders become "x".
		Assert.Equal("x et x", Local.Get("LcFill", "x"));
		// A text that is no key comes back unchanged, and is still filled when an argument is
		// given.
		Assert.Equal("No key %s here", Local.Get("No key %s here"));
		Assert.Equal("No key y here", Local.Get("No key %s here", "y"));

		// A language without its file leaves English.
		Local.Init("German");
		Assert.Equal("Hello", Local.Get("LcHello"));
	}
}
