/*
 * Holds shared game-wide types: enums for avatar state, stat kinds, gender, menu layers, missions,
 * panels, pop-ups, water quality, attack limbs and damage, plus an input interface and two plain
 * data structs. System.ComponentModel supplies the DescriptionAttribute that gives each Leader
 * value a display text.
 */
using UnityEngine;
using System.ComponentModel;

enum AvatarState {MOVING = 0, PREPARE_STANCE, BATTLE};

public enum CharacterStatType {Normal = 0, Berserk, Brave, Tank, Willful};

public enum DBGender {Male = 0, Female};

public interface InutInterface {
	void OnMouseDownOwn();
}

public enum LAYERS {MAINMENU = 0, LEVELSELECT, PAUSE};

public enum Leader {
	[Description("Alex Delarge")]
	ALEX = 0,
	[Description("Tyler Durden")]
	TYLER,
	[Description("Joey Gallo")]
	JOEY,
	[Description("Jiro Watanabe")]
	JIRO,
	[Description("Allie Passaro")]
	ALLIE,
	[Description("Zodiac")]
	ZODIAC,
	[Description("Joe Fong")]
	JOE,
	[Description("Jose Chavez")]
	JOSE,
	[Description("Oscar")]
	OSCAR,
	[Description("Jollie B")]
	JOLLIE,
	[Description("Patrick Garret")]
	PATRICK,
	[Description("Mother Russia")]
	MRUSSIA,
	[Description("Catwoman")]
	CATWOMAN,
	[Description("Ninja")]
	NINJA
};

public enum MissionType {NEXTTARGET = 0, CHALLENGE, DAILYEXERCISE, MATCHFIGHT};

public struct ObjCResult {
	public bool success;
	public string message;
}

public enum PanelType {Attack = 0, Defense, Health, Stamina, Loyalty, Bravery, None};

public enum PopUpType {Ok = 0, Cancel, CancelOk};

[System.Serializable]
public struct Product {
	public ProductType productType;
	public string productName;
	public int productAmount;
	public string productId;
	public float productCost;
}

public enum ProductType {Consumable = 0, Nonconsumable};

/// <summary>
/// Values rise with quality, from Low 0 to High 2, even though High is listed first.
/// </summary>
public enum WaterQuality {High = 2, Medium = 1, Low = 0};

public enum eAttackLimb {Hand_L = 0, Hand_R, Foot_L, Foot_R};

/// <summary>
/// Light kinds are 0–3 and heavy kinds 4–7, in the same direction order, so value / 4 gives the
/// weight and value % 4 the direction.
/// </summary>
public enum eDamageType {
	Light_LowToHigh = 0,
	Light_LeftToRight,
	Light_RightToLeft,
	Light_HighToLow,
	Heavy_LowToHigh,
	Heavy_LeftToRight,
	Heavy_RightToLeft,
	Heavy_HighToLow
};
