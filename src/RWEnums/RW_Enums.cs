/*
 * Game-wide enums for currencies, units, buildings, shops, languages, leaderboards, map tiles and
 * quests. Values are implicit positions unless given, so inserting a member renumbers later ones.
 * Anything stored by number, as Storage does for enums, would then read back as a different
 * member.
 */
namespace RWEnums
{
	public enum CurrencyType
	{
		Wood,
		Stone,
		Iron,
		Coins,
		Gold
	}

	public enum SpeechBaloonType
	{
		Gift,
		Smile,
		Walk,
		Boat,
		Car,
		Upgrade,
		Community,
		Residential,
		Unemployed,
		FiredepartmentWanted,
		HospitalWanted,
		PoliceWanted,
		Education,
		Cash,
		XP,
		Offerwall,
		OfferwallSale,
		GoldSale,
		CashSale,
		ExpansionsSale
	}

	public enum UnitType
	{
		Archer,
		Swordsman,
		Axeman,
		Spearman,
		Cavalry,
		Chariot,
		Lion,
		Catapult,
		Battering_Ram
	}

	public enum StatueType
	{
		Mars,
		Mercury,
		Saturn,
		Jupiter
	}

	public enum ButtonConfiguration
	{
		Build_MaybeLater,
		ThankYou
	}
 
	public enum DecorationType
	{
		DefaultDemolishIcon,
		DefaultUpgradeIcon,
		DefaultActivateHintIcon,
		DefaultUpgradePossibleIcon,
		DefaultStorageFullIcon,
		CityhallUpgradePossibleIcon
	}
    
	public enum ShopType
	{
		Housing,
		Commercial,
		Happiness,
		Decoration,
		Army,
		Storage,
		ArmorFactory,
		DiamondStore,
		ShieldStore
	}
	
	public enum DefenseUnitType
	{
        Wall,
        DefenseTower,
		ArcherTower,
		Fort
	}

    public enum StatueBoostType
	{
		None,
		UnitDefense,
		ResourceProduction
	}

	public enum UserBattleResultType
	{
        Attacker,
        Defender
	}

    public enum AchievementType
    {
        CitizenSmiles,
        CitizenGifts,
        Buildings,
        Population,
        Employees,
        Upgrades,
        MinutesPlayed,
        WatchVideoAds,
        Expansions,
        Speedups,
        Remove_Rocks,
        Upgrades_Level10
    }

	/// <summary>
	/// The first five members repeat CurrencyType in the same order, so a CurrencyType cast by
	/// number lands on the same name; for example, Iron is 2 in both. XP starts the extra values at
	/// 5.
	/// </summary>
	public enum PlingType
	{
        Wood,
		Stone,
		Iron,
		Coins,
		Gold,

        XP,
        MaxPopulation, 
        Population,
        Happiness
	}

	public enum ELanguage
	{
		English,
		German,
		French,
        Russian,
        Italian,
        Portugese,
        Spanish,
        Turkish,
        Dutch,
        Norwegian,
        Swedish,
        Danish,
        Japanese,
        Chinese_Traditional,
        Thai,
        Korean,
        Arabic,
        PortugeseBrasil,
        SpanishLA,
        Chinese_Simplified 
	}

	/// <summary>
	/// Unknown is 0, the value an unset LeaderboardType field holds.
	/// </summary>
	public enum LeaderboardType {
		Unknown = 0,
		Battle = 1,
		Level = 2,
		EmpireSize = 3
	}

	public enum LeaderboardTab {
		None,
		FriendRankings,
		GlobalRankings,
		CountryRankings
	}

	public enum ElementType : int {
		Water = 0,
		Shore = 1,
		Beach = 2,
		Land = 3,
	}

	/// <summary>
	/// Clear is 0, so a freshly allocated array of these reads as all Clear.
	/// </summary>
	public enum GridElementType : int {
		Clear,
		Blocked,
		Walkable,
	}

	public enum ObneVexGame {
		CityIsland,
		CityIslandPremium,
		CityIslandAirport,
		CityIslandAirportAzia,
        CityIslandWinterEdition,
        CityIsland2
	}

	public enum QuestTab {
		None,
		DailyQuests,
		RegularQuests
	}

	/// <summary>
	/// Shares names with CurrencyType but not numbers: Gold is 3 here and 4 there, so these two
	/// enums must not be cast between by value.
	/// </summary>
	public enum ShieldType {
		Wood,
		Bronze,
		Silver,
		Gold
	}

	public enum AdviceType {
        GeneratePower,
        BuildDecorations,
        BuyLand,
        CreateJobs,
        BuildHouses,
        AttractPeople,
        ContinueBuilding
	}
}
