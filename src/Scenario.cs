
/// <summary>
/// Ce que transporte le parcours de construction (source, recadrage, calcul)
/// </summary>
public class Scenario
{
	public enum STATUS
	{
		NONE,
		BACKSCREEN
	}

	public string filename;
	public PW_Level level;
	public PW_Page page;
	public STATUS status = STATUS.NONE;
}
