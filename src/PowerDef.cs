using System;
using UnityEngine;

/// <summary>
/// Description d'un pouvoir de personnage (réglée dans PlayerInterface)
/// </summary>
[Serializable]
public class PowerDef
{
	public POWER_TYPE power;
	public bool actionnable;
	public Sprite icon;
}
